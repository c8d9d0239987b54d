/*
 * Holds a RenderTexture field; its Update and OnGUI bodies are empty.
 */
using UnityEngine;

public class shadowCast : MonoBehaviour {
	
	public RenderTexture t;
	
	void Update () {
		
	}
	
	void OnGUI () {
	}
	
}
