/*
 * Component that plays a full-screen movie through Unity's Handheld API and reports the end
 * through an OnMovieEnd callback. OnPageInit caches a child UITexture and this object's
 * AudioSource exactly once, whichever of Awake or Start reaches it first.
 */
using UnityEngine;

public class moviePlayer : MonoBehaviour
{
	public delegate void OnMovieEnd();

	UITexture panel;

	AudioSource audioPlayer;
	
	bool isPageInit = false;

	OnMovieEnd _EndFun;

	void Awake()
	{
		OnPageInit();
	}

	// Use this for initialization
	void Start()
	{	
		OnPageInit();		
	}	

	public void OnPageInit()
	{
		if (isPageInit == false)
		{
			isPageInit = true;
			
			panel = transform.Find("Panel/stretch/player").GetComponent<UITexture>();
			audioPlayer = transform.GetComponent<AudioSource>();
		}
	}
	
	public void PlayMovie(string name,OnMovieEnd funEnd)
	{
		_EndFun = funEnd;
		
		try
		{
			// Any exception from playback is swallowed, and control still reaches the finally
			// block.
			Handheld.PlayFullScreenMovie(name, Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFill);
		}
		catch
		{
		}
		finally
		{
			// funEnd is invoked whether playback succeeded or threw; _EndFun keeps holding it
			// afterwards.
			if (funEnd != null)
			{
				funEnd();
			}
		}
	}

	void OnMoviePlayEnd()
	{
		if (_EndFun != null)
		{
			// _EndFun is cleared before invoking, so a repeated call does nothing and a callback
			// that stores a new handler keeps it.
			OnMovieEnd cb = _EndFun;
			
			_EndFun = null;
			
			cb();
		}
	}
}
