/*
 * Flies item icons from a start position to the shop cart target. AddAnimObj clones the template
 * under this object and queues it. Update moves each icon in a straight line over 0.6 s, shrinks
 * it, and destroys it on arrival. TryGetItemResource keeps showing a rotating wait texture until
 * the real icon loads. Sizes and the target position are scaled from a 960x640 reference screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScenePersonalShopListViewAnim : MonoBehaviour
{
    class stAnimItem
    {
        /// <summary>
        /// The start position is in world space, and itemTime is the start timestamp taken from
        /// Time.timeSinceLevelLoad.
        /// </summary>
        public int itemServerID;
        public Vector2 itemPosStart;
        public float itemTime;
        public GameObject itemObj;
    }

    public GameObject m_OrgAnimItem;
    public Transform m_Dest;

    public Transform m_IconShopCart;

    private List<stAnimItem> m_animList;

    public void AddAnimObj(int itemServerID, Vector2 posStart)
    {
        float diviser = ZaldaDor.Framework.Misc.CAppOSHelp.GetScale();
        stAnimItem animItem = new stAnimItem();
        animItem.itemPosStart = new Vector2(posStart.x, posStart.y);
        animItem.itemServerID = itemServerID;
        animItem.itemTime = Time.timeSinceLevelLoad;
        animItem.itemObj = ZaldaDor.Framework.Misc.CMiscHelp.Instantiate(m_OrgAnimItem) as GameObject;
        animItem.itemObj.SetActive(false);
        animItem.itemObj.transform.parent = this.transform;
        animItem.itemObj.name = "animQuote";
        animItem.itemObj.transform.position = new Vector3(posStart.x, posStart.y, -2f);
        animItem.itemObj.transform.localRotation = Quaternion.identity;
        // This initial size lasts only until the next Update, which replaces it with the scaled
        // diameter.
        animItem.itemObj.transform.localScale = new Vector3(64*diviser, 64*diviser, 1f);
        TryGetItemResource(animItem);
        animItem.itemObj.SetActive(true);
        m_animList.Add(animItem);
    }

    void Awake()
    {
        m_animList = new List<stAnimItem>();
        // Scales the target once at start by screen size over the reference. Example: at 1920x1280
        // both coordinates double.
        Vector3 localpos = m_Dest.localPosition;
        localpos.x *= Screen.width/960f;
        localpos.y *= Screen.height/640f;
        m_Dest.localPosition = localpos;
    }

    void Update()
    {
        float divX = Screen.width / 960f;
        float divY = Screen.height / 640f;
        float time = Time.timeSinceLevelLoad;
        int count = 0;
        // Removing an item shifts the next one into the same index, so count only advances for
        // items that are kept.
        while(count < m_animList.Count)
        {
            stAnimItem animItem = m_animList[count];
            float spanTime = time - animItem.itemTime;
            // Progress runs from 0 to 1 over 0.6 s. Example: at 0.3 s, progress is 0.5, the icon
            // is halfway there, and its diameter is 78 - 19.5 = 58.5.
            float destPos = spanTime / 0.6f;
            if(1f<=destPos)
            {
                Destroy(animItem.itemObj);
                m_animList.RemoveAt(count);
            }
            else
            {
                count++;
                TryGetItemResource(animItem);
                float diameter = 78 - 39 * destPos;
                animItem.itemObj.transform.localScale = new Vector3(diameter * divX, diameter * divY, 1);
                Vector3 destVec;
                destVec = new Vector3();
                destVec.x = Mathf.Lerp(animItem.itemPosStart.x, m_Dest.position.x, destPos);
                destVec.y = Mathf.Lerp(animItem.itemPosStart.y, m_Dest.position.y, destPos);
                destVec.z = -2f;
                animItem.itemObj.transform.position = destVec;
            }
        }
    }

    void TryGetItemResource(stAnimItem item)
    {
        string iconPath = ZaldaDor.Logic.CItemManager.GetItemIconPath(item.itemServerID);
        Object itemRes = ZaldaDor.Framework.Resource.IResourceManager.GetInstance().CreateResource(iconPath, true);
        // The cloned template is expected to carry a UITexture.
        UITexture texture = item.itemObj.GetComponent<UITexture>();
        if (null == itemRes)
        {
            Texture2D resTexture = ZaldaDor.Framework.Resource.IResourceManager.GetInstance().GetTexture("ui/personal/wait");
            if (null != resTexture)
            {
                texture.mainTexture = resTexture;
                float deltaTime = Time.timeSinceLevelLoad;
                // One full turn per second. Example: at 3.5 s the angle is 180 degrees.
                deltaTime = 360f - 360f * (deltaTime - Mathf.Floor(deltaTime));
                texture.transform.localEulerAngles = new Vector3(0f, 0f, deltaTime);
            }
        }
        else
        {
            Texture2D iconTexture = (Texture2D)itemRes;
            texture.mainTexture = iconTexture;
            texture.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
        }
    }
}
