/*
 * Shows a 3-2-1 countdown. DisplayCountDown finds or creates a "countdown" object under the UI
 * camera, sets the digit sprite, restarts this object's animation and plays a sound.
 * RemoveCountDown destroys that object.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;
using ZaldaDor;

public class uiCountDown : MonoBehaviour 
{
    [SerializeField] public UISprite m_SecondPicture = null;

    public void DisplayCountDown(int second)
    {
        // Only seconds 1 to 3 are displayed; any other value, including 0, removes the countdown
        // instead.
        if (second < 1 || second > 3)
        {
            RemoveCountDown();
            return;
        }
        Camera UICamera = IHelp.GetUICamera();
        Transform tempParent = null != UICamera ? UICamera.transform.Find("countdown") : null;
        GameObject effectParent = null != tempParent ? tempParent.gameObject : null;
        // The prefab is instantiated only when no "countdown" child exists, and the new object is
        // given that name so later calls find and reuse it. It is placed 4 units beyond the
        // camera's near clip distance along local z.
        if (null == effectParent)
        {
            GameObject prefab = IResourceManager.GetInstance().GetGameObj("ui/waitingRoom/countdown");
            effectParent = CMiscHelp.Instantiate(prefab) as GameObject;
            effectParent.transform.parent = UICamera.transform;
            effectParent.transform.localPosition = new Vector3(0.0f, 0.0f, UICamera.nearClipPlane + 4.0f);
            effectParent.transform.localRotation = Quaternion.identity;
            effectParent.transform.localScale = Vector3.one;
            effectParent.name = "countdown";
        }
        effectParent.SetActive(true);

        // The sprite name is built from the digit, e.g. 2 gives countdown2.
        m_SecondPicture.spriteName = "countdown" + second;

        // 重播动画
        CMiscHelp.ResetAnim(this.gameObject);

        AudioClip clearClip = IResourceManager.GetInstance().GetAudioClip("Midi/countdown");
        IHelp.GetSoundManager().PlayOnce(clearClip);
    }
    public void RemoveCountDown()
    {
        Camera UICamera = IHelp.GetUICamera();
        Transform tempParent = null != UICamera ? UICamera.transform.Find("countdown") : null;
        GameObject effectParent = null != tempParent ? tempParent.gameObject : null;
        if (null != effectParent)
        {
            Destroy(effectParent);
        }
    }
}
