/*
 * Fills one privilege row: SetData writes the given description into the row's label.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Logic;

public class uiPrivilegeCell : MonoBehaviour
{
    public UILabel m_PrivilegeDesc = null;
	
    // Use this for initialization
	void Start () 
    {	
	}

	public void SetData(string desc)
    {
        m_PrivilegeDesc.text = desc;
	}
}
