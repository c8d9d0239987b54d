/*
 * Shared base for reminder-sign handlers, each tied to one page. Sub-types come from an XML config
 * section and OnUpdate queues them. ShowSigns attaches sign objects to UI nodes under the UI
 * camera while the sign manager reports that page as current. DeleteSignObjectBySubtype undoes one
 * sub-type and, once nothing is queued, clears the page's marker on the main page;
 * ClearAllSignsObj drops everything.
 */
using System.Collections.Generic;
using System.Xml;
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Logic;
using UnityEngine;

public abstract class CSignsBase
{
    /// <summary>
    /// Config rows keyed by sub_type, filled once by LoadSignsBaseDataConfig.
    /// </summary>
    protected Dictionary<int, SignBaseData> _signs_data_config = null;
    protected enumPersonPage _page_type = enumPersonPage.PersonPage_MaxVal;
    /// <summary>
    /// Queued sub-types, each mapped to the main type it arrived with.
    /// </summary>
    protected Dictionary<int, int> _signs_type_list = null;
    /// <summary>
    /// Sign objects created for each sub-type. A key here should also be queued in
    /// _signs_type_list, which IfShowSings checks only by count.
    /// </summary>
    protected Dictionary<int, List<GameObject>> _signs_obj_list = null;

    public abstract void DeleteSigns(CDataArray data);

    public CSignsBase()
    {
        _page_type = enumPersonPage.PersonPage_MaxVal;
        _signs_data_config = new Dictionary<int, SignBaseData>();
        _signs_type_list = new Dictionary<int, int>();
        _signs_obj_list = new Dictionary<int, List<GameObject>>();
    }
		
	public virtual void OnUpdate (int main_type, int sub_type)
	{
        // This base version never queues a sub-type equal to the activity page value.
        if(sub_type == (int)enumPersonPage.PersonPage_Activity)
        {
            return;
        }
        if(!_signs_data_config.ContainsKey(sub_type))
        {
            return;
        }
        if(!_signs_type_list.ContainsKey(sub_type))
        {
            _signs_type_list.Add(sub_type, main_type);
        }
	}

    public virtual void ShowSigns()
    {
        if (!IfShowSings())
        {
            return;
        }

        Camera ui_cam = CRoot.GetInstance().GetCamera().GetUICamera();
        if (ui_cam == null)
        {
            return;
        }

        Dictionary<int, int>.Enumerator sub_type = _signs_type_list.GetEnumerator();
        while (sub_type.MoveNext())
        {
            // A sub-type missing from the config stops the whole pass rather than being skipped,
            // and so does an unknown path_id below.
            if (!_signs_data_config.ContainsKey(sub_type.Current.Key))
            {
                Debug.Log("\n Reminder Base Config ERROR!!! Not Sub-type ID: " + sub_type.Current.Key.ToString() + "\n");
                return;
            }

            if (_signs_obj_list.ContainsKey(sub_type.Current.Key))
            {
                continue;
            }

            int path_id = _signs_data_config[sub_type.Current.Key].path_id;
            List<CSignsManager.SignPathData> path_data = CSignsManager.GetInstance().GetPathDataByID(path_id);
            if(null == path_data)
            {
                Debug.Log("\n Remidner Path Config Error! Not Path ID: " + path_id.ToString() + "\n");
                return;
            }

            List<GameObject> temp_list = new List<GameObject>();
            // Each path row names a UI node relative to the UI camera and an offset for the sign;
            // missing or inactive nodes get no sign.
            for (int index = 0; index < path_data.Count; index++)
            {
                Transform tranform = ui_cam.transform.FindChild(path_data[index].path_name);
                if (tranform != null)
                {
                    if(tranform.gameObject.activeSelf)
                    {
                        GameObject sign = CMessageSignMgr.AddSign(tranform.gameObject,
                            UIWidget.Pivot.Center, path_data[index].position);
                        temp_list.Add(sign);
                    }
                }
            }
            // All or nothing: if any node was missing or hidden, the new signs are destroyed and
            // the pass ends, leaving the sub-type queued for a later try. With 3 path rows and 2
            // signs made, both are destroyed.
            if (temp_list.Count != path_data.Count)
            {
                for (int index = 0; index < temp_list.Count; index++)
                {
                    GameObject.Destroy(temp_list[index]);
                }
                temp_list.Clear();

                return;
            }
            // An empty path list stores nothing, so that sub-type stays counted as unshown.
            if (temp_list.Count > 0)
            {
                _signs_obj_list.Add(sub_type.Current.Key, temp_list);
            }
        }
    }

    public virtual void ClearAllSignsObj()
    {
        if (_signs_obj_list.Count == 0)
        {
            return;
        }
        Dictionary<int, List<GameObject>>.Enumerator iter = _signs_obj_list.GetEnumerator();
        while (iter.MoveNext())
        {
            if (null!=iter.Current.Value)
            {
                if(iter.Current.Value.Count == 0)
                {
                    continue;
                }
                List<GameObject> temp_list = iter.Current.Value;
                for (int index = 0; index < temp_list.Count; index++)
                {
                    GameObject.Destroy(temp_list[index]);
                }
            }
        }
        // Both maps are emptied, so queued sub-types are dropped as well as their objects.
        _signs_obj_list.Clear();
        _signs_type_list.Clear();
    }

	public virtual void ClearAllSignsType()
	{

	}

    /// <summary>
    /// flag picks which child elements of the config root are read, matched by element name. The
    /// resource cache entry is cleared once the text is parsed.
    /// </summary>
    protected virtual void LoadSignsBaseDataConfig(string flag)
    {
        TextAsset obj = (TextAsset)IResourceManager.GetInstance().CreateResource
            ("Config/reminderBaseConfig", false);
        if (null == obj)
        {
            IHelp.GetLogManager().LogConsole("[Error]:Can't Load reminderBaseConfig Config File!");
            return;
        }
        try
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(obj.text);
            IResourceManager.GetInstance().ClearCache("Config/reminderBaseConfig");
            obj = null;

            XmlElement elem = xmlDoc != null ? xmlDoc.DocumentElement : null;
            XmlNodeList item_list = elem.ChildNodes;

            if (null == item_list)
            {
                return;
            }

            for (int main_index = 0; main_index < item_list.Count; main_index++)
            {
                string name = item_list[main_index].Name;
                if (name.CompareTo(flag) != 0)
                {
                    continue;
                }
                XmlNodeList item = item_list[main_index].ChildNodes;
                for (int i = 0; i < item.Count; i++)
                {
                    SignBaseData data = new SignBaseData();
                    XmlElement elem2 = item.Item(i) as XmlElement;
                    data.sub_type = CMiscHelp.GetXmlElemInt(elem2, "sub_type", 0);
                    // The fallback values passed here are 0 for sub_type and action and -1 for
                    // path_id.
                    data.path_id = CMiscHelp.GetXmlElemInt(elem2, "path_id", -1);
                    data.content = CMiscHelp.GetXmlElemString(elem2, "content");
                    data.action_type = CMiscHelp.GetXmlElemInt(elem2, "action", 0);
                    // A duplicate sub_type makes Add throw. The empty catch below swallows it, so
                    // the rows after it are not loaded and the config stays partly filled.
                    _signs_data_config.Add(data.sub_type, data);
                }
            }
        }
        catch (System.Exception)
        {
			
        }
		
        return;
    }

    public enumPersonPage GetPageType()
    {
        return _page_type;
    }

    /// <summary>
    /// Checks only counts, on the current page: 3 queued and 1 shown returns true. 3 queued and 3
    /// shown, or 0 queued, returns false. 2 queued with 3 shown clears everything and returns
    /// false.
    /// </summary>
    protected bool IfShowSings()
    {
        if(CSignsManager.GetInstance().GetCurrentPageType() != _page_type)
        {
            return false;
        }

        if(_signs_type_list.Count == 0 || _signs_obj_list.Count == _signs_type_list.Count)
        {
            return false;
        }
        if (_signs_type_list.Count < _signs_obj_list.Count)
        {
            ClearAllSignsObj();
            
            return false;
        }

            return true;
    }

    /// <summary>
    /// Destroys the sub-type's signs, optionally asks the server to delete it, then unqueues it. A
    /// sub-type that is not queued is left alone.
    /// </summary>
    protected void DeleteSignObjectBySubtype(int sub_type, bool is_send_to_server)
    {
        if (!_signs_type_list.ContainsKey(sub_type))
        {
            return;
        }
        int type = _signs_type_list[sub_type];

        if (_signs_obj_list.ContainsKey(sub_type))
        {
            List<GameObject> list = null;
            if (_signs_obj_list.TryGetValue(sub_type, out list))
            {
                for (int i = 0; i < list.Count; i++)
                {
                    GameObject.Destroy(list[i]);
                }
                _signs_obj_list.Remove(sub_type);
            }
        }
        if (is_send_to_server)
        {
            CSignsManager.GetInstance().RequestForServerToDeleteSigns(type, sub_type);
        }
        _signs_type_list.Remove(sub_type);

        // The main-page marker for that main type is removed only when the last queued sub-type
        // goes and a subclass has set the page type to something other than 0 or MaxVal.
        if (_signs_type_list.Count == 0 && ((int)_page_type != 0 && _page_type != enumPersonPage.PersonPage_MaxVal))
        {
            CDataArray data = new CDataArray();
            if (data != null)
            {
                data.Push(type);
                CSignsManager.GetInstance().DeleteSigns(enumPersonPage.PersonPage_Main, data);
                // Main type 4 is also removed from the MaxVal and PVE pages.
                if (type == 4)
                {
                    CSignsManager.GetInstance().DeleteSigns(enumPersonPage.PersonPage_MaxVal, data);
                    CSignsManager.GetInstance().DeleteSigns(enumPersonPage.PersonPage_PVE, data);
                }
            }
        }
    }
}
