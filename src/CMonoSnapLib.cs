/*
 * Starts a photo capture from the camera or the photo library through CSnapshot and relays the
 * outcome to callbacks the caller passes in. Both start methods first clear system memory and save
 * the virtual memory state, then store the callbacks, set CPhotoManager's camera flag and ask
 * CSnapshot to snap for the main role's user id. SnapDone and SnapCancel hand a path or result
 * code to the stored callback when one is set.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Plugin;
using ZaldaDor.Framework.Misc;

public class CMonoSnapLib : MonoBehaviour
{
    private CSnapshot.OnDoneCallback m_doneCallback;
    private CSnapshot.OnCancelCallback m_cancelCallback;

    void Awake()
    {
    }

    public static double GetUsedMemory()
    {
        double currUsedMemary = 0;

        return currUsedMemary;
    }

    public CSnapshot.OnDoneCallback GetDoneCallback()
    {
        return m_doneCallback;
    }

    public CSnapshot.OnCancelCallback GetCancelCallback()
    {
        return m_cancelCallback;
    }

    public void SnapFromCamera(CSnapshot.OnDoneCallback doneCallback, CSnapshot.OnCancelCallback cancelCallback)
    {
        CSystemTool.GetInstance().ClearSystemMemory();
        CSystemTool.GetInstance().SaveVirtulMemState();

        // Each new request replaces the callbacks of the one before, so only the latest caller
        // hears the result.
        m_doneCallback = doneCallback;
        m_cancelCallback = cancelCallback;

        CPhotoManager.GetInstance().SetCurChooseCamera(true);
        CSnapshot.GetInstance().SnapFromCamera(IHelp.GetMainRole().GetUserId());
    }

    public void SnapFromPhotoLib(CSnapshot.OnDoneCallback doneCallback, CSnapshot.OnCancelCallback cancelCallback)
    {
        CSystemTool.GetInstance().ClearSystemMemory();
        CSystemTool.GetInstance().SaveVirtulMemState();

        m_doneCallback = doneCallback;
        m_cancelCallback = cancelCallback;

        CPhotoManager.GetInstance().SetCurChooseCamera(false);
        CSnapshot.GetInstance().SnapFromPhotoLib(IHelp.GetMainRole().GetUserId());
    }


    void SnapDone(string path)
    {
        if (m_doneCallback != null)
            m_doneCallback(path);
    }

    void SnapCancel(string resultCode)
    {
        if(m_cancelCallback != null)
            m_cancelCallback(resultCode);
    }

    public static bool ClipPhoto(string path,Rect rt)
    {
        return CSnapshot.GetInstance().ClipImage(path, rt); 
    }
}
