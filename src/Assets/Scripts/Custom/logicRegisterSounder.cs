/*
 * Hands this object's AudioSource to the framework sound manager through RegisterInstance, passing
 * the same source in both Awake and Start.
 */
using ZaldaDor;
using UnityEngine;

public class logicRegisterSounder:MonoBehaviour
{
	void Awake()
	{
		ZaldaDor.CRoot.GetInstance().GetSoundManager()
			.RegisterInstance(gameObject.GetComponent<AudioSource>());
	}
	// Use this for initialization
	void Start()
	{
		ZaldaDor.CRoot.GetInstance().GetSoundManager()
			.RegisterInstance(gameObject.GetComponent<AudioSource>());
	}
}
