/*
 * Declares logic-layer data: gift result animation info, attachment kinds goods 1 and gold 2,
 * fragment slots from Common 0 with Count equal to 6, and a state change callback.
 */
using UnityEngine;
namespace ZaldaDor.Logic
{
    public struct CGiftResultInfo
    {
        public string Animate;          // 动画名
        public float aniTime;           // 动作时间
        public string ShowLabel;        // 动作对应出现tip
    }


    public enum AttachmentType
    {
        TYPE_GOODS = 1,
        TYPE_GOLD = 2,
    }
    public enum FragmentFixedType
    {
        Common = 0,
        Coat,
        Trousers,
        Shoes,
        Hair,
        Swing,
        Count
    }

    public delegate void ChangeStateCallback(bool result, int state, int op, CDataArray data);
}
