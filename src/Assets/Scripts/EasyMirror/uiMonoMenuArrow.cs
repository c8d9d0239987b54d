/*
 * Forwards up and down arrow clicks to a DMListView, moving it to its previous or next index.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;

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
