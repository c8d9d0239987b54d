/*
 * Each frame this ticks the root and passes one queued resource name to a coroutine. Once the
 * network state has a value of at least 1 on two frames, it starts loading the scene named by the
 * root asynchronously.
 */
using UnityEngine;

public class CLoadingLogin : MonoBehaviour
{
	// Use this for initialization
	void Awake () 
	{	
		async = null;
		m_Labor = 0;

		GetComponent<CLoadingWatch>().EnableTotalProcess( false );
		GetComponent<CLoadingWatch>().EnableLabelTip( false );
	}

    System.Collections.IEnumerator LoadResource(string resName)
    {
        // Yielding a plain value makes Unity resume on the next frame, so the popped resource is
        // handled one frame later.
        yield return 1;
        ZaldaDor.Framework.Resource.IResourceManager.GetInstance().DoResourceCoroutine(resName);
	}
	
	// Update is called once per frame
    void Update()
    {
        ZaldaDor.CRoot.GetInstance().OnTick(Time.deltaTime);

        string resName = ZaldaDor.Framework.Resource.IResourceManager.GetInstance().PopAsyncTask();
        if (resName != null)
        {
            StartCoroutine("LoadResource", resName);
        }

		ZaldaDor.Net.enumNetState state = ZaldaDor.CRoot.GetInstance().GetNetControl().GetNetState();	
		if( 1 > (int)state )
		return;

		// m_Labor counts only frames that pass the network-state check and stops at 2, so
		// LoadScene starts once, on the second such frame.
		if( m_Labor < 2 )
		{
			++m_Labor;
			if(m_Labor == 2)
			{
				StartCoroutine(LoadScene());
			}
		}

    }

    System.Collections.IEnumerator LoadScene()
    {   
		string loadingName = ZaldaDor.CRoot.GetInstance().GetLoadingSceneName();
		if(loadingName!=null)
			async = Application.LoadLevelAsync(loadingName);
	
		yield return async;
	}

	private int m_Labor;
	private AsyncOperation async = null; // When assigned! loading job will begin.
}
