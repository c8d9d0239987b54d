using UnityEngine;
using ZaldaDor;
using ZaldaDor.Config;
using ZaldaDor.Logic;
using ZaldaDor.NET;
using ZaldaDor.Framework.UIEvent;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Platform;
using ZaldaDor.Framework.Render;

public class uiMonoMenuArrow : MonoBehaviour
{
    public DMListView m_ListView;

    void Start()
    {
    }
  
    void Update()
    {
    
    }

    void OnUpArrowClick()
    {
        m_ListView.MoveToPreIndex();
    }
    
    void OnDownArrowClick()
    {
        m_ListView.MoveToNextIndex();
    }
}
