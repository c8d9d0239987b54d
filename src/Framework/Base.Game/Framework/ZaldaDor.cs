/*
 * Root-namespace definitions: unit type codes for encoded values, a timed event callback, a
 * message box click callback carrying CDataArray, custom message box keys and three button
 * layouts. Unit codes run 0 to 9. UNIT_TYPE_INVALID shares 200 with UNIT_TYPE_MAX, so 10 to 199
 * name no member.
 */
using UnityEngine;
namespace ZaldaDor
{
    public enum emUnitType
    {
        UNIT_TYPE_BYTE = 0,
        UNIT_TYPE_WORD = 1,
        UNIT_TYPE_DWORD = 2,
        UNIT_TYPE_FLOAT = 3,
        UNIT_TYPE_STRING = 4,		/*以\0 $ 结束的C字符串*/
        UNIT_TYPE_WIDESTR = 5,		/*宽字符串:在该类型里存放的字符串要求以两个\0 结束*/
        UNIT_TYPE_LONG = 6,			/*LINUX 64位程序专用*/
        UNIT_TYPE_DOUBLE = 7,
        UNIT_TYPE_VECTOR = 8,		/*客户端 UnityEngime.Vector3 向量结构:存放与UnityEngime.Vector3 宿主机器一致的字节顺序的数据*/
        UNIT_TYPE_QUATERNION = 9,	/*客户端 UnityEngime.Vector4 四元数结构:存放与UnityEngime.Vector4 宿主机器一致的字节顺序的数据*/
        UNIT_TYPE_MAX = 200,
        UNIT_TYPE_INVALID = UNIT_TYPE_MAX,
    };

    public delegate void OnEventCall(bool firstCall, float fTimeDelta, int userData);

    public delegate void OnMsgBoxClkCallBack(bool bConfirmed, CDataArray userData);

    //组包唯一键
    public enum enumMsgBoxCustomKey
    {
        MsgBoxKey_Guild,
        MsgBoxKey_Count
    }
    public enum enumMsgBoxType
    {
        enumMsgBox_Confirm,         // 仅确认
        enumMsgBox_ConfirmCancel,   // 确认和取消
        enumMsgBox_AcceptCancel     // 接受和取消
    }
};
