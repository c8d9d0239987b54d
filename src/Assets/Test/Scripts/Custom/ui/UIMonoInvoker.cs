/*
 * Reads a JSON object in m_dataStore that maps script names to instance IDs. For each pair, it
 * searches this object's hierarchy for the transform with that ID and has
 * CMiscHelp.InvokMonoScript run the named script there. An on-screen Parse button starts the
 * process.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using ZaldaDor.Framework.Misc;

public class UIMonoInvoker : MonoBehaviour 
{
	public class MonoInvokData
	{
		public	string					m_monoScriptName;//mono脚本名字
		public	int						m_monoInstanceID;//挂脚本按钮的instanceID
	}

	public string m_dataStore;

	// Use this for initialization
	void Start () 
	{
	
	}

	void OnGUI()
	{
		if(GUI.Button(new Rect(0,0,200,120),"Parse"))
		{
			InvokMonoScrips();
		}
	}

	public void InvokMonoScrips()
	{
        List<MonoInvokData> invokData = Parse();
		if(null != invokData)
		{
			for (int i = 0; i < invokData.Count; i++)
			{
				MonoInvokData monoInvoker = invokData[i];
				InvokScript(transform,monoInvoker.m_monoScriptName, monoInvoker.m_monoInstanceID);
			}
		}
	}
    

	public  List<MonoInvokData> Parse()
	{
        if(string.IsNullOrEmpty(m_dataStore))
        {
            return null;
        }
        // Returns null for empty text, an empty object or any failure, such as a non-object root
        // or a non-integer value; {"Foo":123} gives one entry.
        try
        {       
            JsonReader reader = new JsonReader(m_dataStore);
            JsonData data = JsonMapper.ToObject(reader);
            ICollection<string> keyColle = data.Keys;
            if(null == keyColle || keyColle.Count == 0)
            {
                return null;
            }
            List<MonoInvokData> invokData = new List<MonoInvokData>();
            foreach(var i in keyColle)
            {
                MonoInvokData invoke = new MonoInvokData();
                invoke.m_monoScriptName = i;
                invoke.m_monoInstanceID = (int)data[i];
                invokData.Add(invoke);
            }
            return invokData;
        }
        catch
        {
            return null;
        }
	}

	bool InvokScript(Transform trsf, string scripName, int instanceID)
	{
		// Compares against the Transform's instance ID, so the stored IDs must be transform IDs;
		// the search is depth-first and stops at the first match.
		if(trsf.GetInstanceID() == instanceID)
		{
			CMiscHelp.InvokMonoScript(trsf,scripName);
			return true;
		}

		for (int i = 0; i < trsf.childCount; i++)
		{
			if(InvokScript(trsf.GetChild(i), scripName, instanceID))
			{
				return true;
			}
		}

		return false;
	}
}
