/*
 * Does the same as the plain sounder registration but through RegisterInstanceMidi, passing this
 * object's AudioSource in both Awake and Start.
 */
using ZaldaDor;
using UnityEngine;

public class logicRegisterSounderMidi:MonoBehaviour
{
	void Awake()
	{
		ZaldaDor.CRoot.GetInstance().GetSoundManager()
			.RegisterInstanceMidi(gameObject.GetComponent<AudioSource>());
	}
	// Use this for initialization
	void Start()
	{
		ZaldaDor.CRoot.GetInstance().GetSoundManager()
			.RegisterInstanceMidi(gameObject.GetComponent<AudioSource>());
	}
}
