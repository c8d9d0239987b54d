/*
 * Reads a count, then that many (source, target) int pairs, and pushes each pair to the signs
 * manager. A missing count defaults to -1, so no pair is read.
 */
using ZaldaDor.Logic;
using ZaldaDor.Framework.Resource;
using UnityEngine;

namespace ZaldaDor.Net
{
    public static class cbReminder
    {
        public static void OnProcessNotifyMessage(CDataArray msg)
        {
            int offset = 0;
            int iParamCnt = msg.GetInt(++offset, -1);
            for (int index = 0; index < iParamCnt; ++index)
            {                
                int nSource = msg.GetInt(++offset, -1);
                int nTarget = msg.GetInt(++offset, -1);
                CSignsManager.GetInstance().PushSigns(nSource, nTarget);
            }
        }
    }
}
