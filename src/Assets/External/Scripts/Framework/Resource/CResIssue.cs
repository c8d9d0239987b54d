/*
 * Wraps one resource GUID in a reference count and turns count changes into resource-manager
 * calls. OnAddRef loads the resource when the first reference arrives or when a callback is
 * waiting. OnRelease clears the cached asset when the count reaches zero. Both build the same key,
 * "ui/" plus the GUID in package mode or the registered path otherwise, so a load and its later
 * clear name the same cache entry.
 */
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Framework.Resource
{
    public class CResIssue : IRefBase 
    {
        private CGUID m_guid;
        private OnResourceResult m_callBackPtr;
        private int m_callUserData;

        public CResIssue(CGUID guid)
        {
            m_guid = guid;
            m_callBackPtr = null;
            m_callUserData = 0;
        }

        private CResIssue()
        {
            m_callBackPtr = null;
            m_callUserData = 0;
        }

        public void SetCallBackParams(OnResourceResult callBackPtr, int callBackUserData)
        {
            m_callBackPtr = callBackPtr;
            m_callUserData = callBackUserData;
        }
        protected override void OnAddRef()
        {
            UnityEngine.Debug.Log(m_guid.ToString() + "=> " + GetRefVal().ToString());
            // Loads on the first reference (count 1), or on any later reference that brought a
            // callback, so a caller adding a reference to an already-loaded resource still gets
            // its result; the GUID must also pass the info-service Check.
            if ((GetRefVal() == 1 || m_callBackPtr != null) && CResInfoService.GetInstance().Check(m_guid))
            {
                if (CResourceAdapter.GetInstance().IfUsePkgSystem())
                    IResourceManager.GetInstance().CreateResource("ui/" + m_guid.ToString(), true, m_callBackPtr, m_callUserData);
                else
                    IResourceManager.GetInstance().CreateResource(CResInfoService.GetInstance().GetResPathByGUID(m_guid), true, m_callBackPtr, m_callUserData);
                // Clearing the callback keeps later references that carry no callback from
                // triggering another load.
                m_callBackPtr = null;
                m_callUserData = 0;
            }
        }

        protected override void OnRelease()
        {
            UnityEngine.Debug.Log(m_guid.ToString() + "=> " + GetRefVal().ToString());
            if (GetRefVal() == 0 && CResInfoService.GetInstance().Check(m_guid))
            {
                //清除缓存的asset
                if (CResourceAdapter.GetInstance().IfUsePkgSystem())
                    IResourceManager.GetInstance().ClearCache("ui/" + m_guid.ToString());
                else
                    IResourceManager.GetInstance().ClearCache(CResInfoService.GetInstance().GetResPathByGUID(m_guid));
            }
        }
    }
}
