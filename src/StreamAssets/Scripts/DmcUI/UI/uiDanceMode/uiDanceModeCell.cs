using UnityEngine;
using ZaldaDor.Framework.Misc;

// One dance mode button of uiChooseMode, shown chosen or not.
public class uiDanceModeCell : MonoBehaviour
{
    public GameObject m_Selected;
    public GameObject m_Unselected;

    public void OnSelected()
    {
        CMiscHelp.SetActive(m_Selected, true);
        CMiscHelp.SetActive(m_Unselected, false);
    }

    public void OnUnselected()
    {
        CMiscHelp.SetActive(m_Selected, false);
        CMiscHelp.SetActive(m_Unselected, true);
    }
}
