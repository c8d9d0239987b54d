/*
 * Manages shared, reference-counted use of resources by GUID or path, with one CResIssue per GUID
 * in use. AddRef first refuses GUIDs unknown to CResInfoService. It then finds or creates the
 * issue, recursively adds references to every dependency listed by CResDependenceService, and
 * finally counts the reference on the issue itself. Release works the other way: it drops the
 * issue's count and then releases each dependency the same way.
 */
using System.Collections.Generic;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Framework.Resource
{
    public class CResIssueService
    {
        Dictionary<CGUID, CResIssue> m_mapRes;
        static CResIssueService s_Instance;
        CResIssueService()
        {
            m_mapRes = new Dictionary<CGUID, CResIssue>();
        }

        public static CResIssueService GetInstance()
        {
            if (s_Instance != null)
            {
                return s_Instance;
            }
            s_Instance = new CResIssueService();
            return s_Instance;
        }

        public void AddRef(CGUID guid, OnResourceResult callBackPtr, int callBackUserData)
        {
            if (!CResInfoService.GetInstance().Check(guid))
            {
                return;
            }
            CResIssue issue = null;
            // Issues are created lazily on the first reference to a GUID.
            if (!m_mapRes.TryGetValue(guid, out issue))
            {
                issue = new CResIssue(guid);
                m_mapRes.Add(guid, issue);
            }
            {
                // 依赖关系添加引用
                CResDependenceItem dependenceItem = CResDependenceService.GetInstance().FindDepdenceItem(guid);
                if (null != dependenceItem &&  0 < dependenceItem.GetCount())
                {
                    // Dependencies are referenced before the resource itself, each without a
                    // callback, so their loads are requested first.
                    for (int i = 0; i < dependenceItem.GetCount(); i++)
                    {
                        // 依赖资源本身暂时没有回调
                        AddRef(dependenceItem.GetItemAlias(i), null, 0);                        
                    }
                }
            }

            issue.SetCallBackParams(callBackPtr, callBackUserData);
            issue.AddRef();
        }

        /// <summary>
        /// The path is resolved through GetGUIDByPath, so an unknown path becomes CGUID.Empty and
        /// is then rejected by Check.
        /// </summary>
        public void AddRef(string resPath, OnResourceResult callBackPtr, int callBackUserData)
        {
            CGUID guid = CResInfoService.GetInstance().GetGUIDByPath(resPath);
            AddRef(guid, callBackPtr, callBackUserData);
        }


        public void Release(CGUID guid)
        {
            CResIssue issue = null;
            if (m_mapRes.TryGetValue(guid, out issue))
            {
                int nCount =  issue.GetRefVal();
                // A count of 1 means this release takes it to zero, so the entry is removed first
                // and the next AddRef builds a fresh issue.
                if (1 == nCount)
                {
                    m_mapRes.Remove(guid);
                }
                issue.Release();
            }
            else
            {
                // Releasing a GUID with no issue only logs an error here.
                IHelp.GetLogManager().LogError("[Error]: CResIssueService.Release() Can NOT Find " + guid.ToString());
            }

            // 依赖关系释放引用
            {
                CResDependenceItem dependenceItem = CResDependenceService.GetInstance().FindDepdenceItem(guid);
                if (null != dependenceItem && 0 < dependenceItem.GetCount())
                {
                    for (int i = 0; i < dependenceItem.GetCount(); i++)
                    {
                        Release(dependenceItem.GetItemAlias(i));
                    }
                }
                return;
            }
        }


        public void Release(string resPath)
        {
            CGUID guid = CResInfoService.GetInstance().GetGUIDByPath(resPath);
            Release(guid);
        }
    }
}
