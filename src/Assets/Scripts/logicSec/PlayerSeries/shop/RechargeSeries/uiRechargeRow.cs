using UnityEngine;
using ZaldaDor.Logic;

// A row of the recharge list: two recharge cells.
public class uiRechargeRow : MonoBehaviour
{
    public uiRechargeCell m_Cell0;
    public uiRechargeCell m_Cell1;

    public void SetData(CRechargeUnit info0, CRechargeUnit info1)
    {
        m_Cell0.SetData(info0);
        m_Cell1.SetData(info1);
    }
}
