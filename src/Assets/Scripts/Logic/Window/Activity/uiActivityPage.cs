/*
 * Base for activity pages: enabling shows the root object and then runs the subclass's initial
 * step; disabling hides the root and then runs its release step.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;

public abstract class uiActivityPage : MonoBehaviour
{
    public GameObject m_uiRoot;
   
    protected abstract void OnInitialPage();

    protected abstract void OnReleasePage();

    void OnEnable()
    {
        CMiscHelp.SetActive(m_uiRoot, true);
        OnInitialPage();
    }

    void OnDisable()
    {
        CMiscHelp.SetActive(m_uiRoot, false);
        OnReleasePage();
    }
}
