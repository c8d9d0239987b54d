/*
 * Shows one legend item box. OnInitData stores the config id and picks a quality background, then
 * Update retries LoadItemIcon until the icon resource loads, spinning a wait texture in the
 * meantime. Clicking sends the id to the Wnd_Draw window to open its detail view.
 */
using ZaldaDor;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Logic;
using System;
using UnityEngine;

public class uiLendgeItem : MonoBehaviour
{
	public UISprite m_bg;

	public UITexture m_texture;

	private bool m_loadDone;

	private int m_configID;

	private void Awake()
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
		if (!this.m_loadDone)
		{
			this.m_loadDone = this.LoadItemIcon();
		}
	}

	private void OnClickItem()
	{
		Debug.Log(this.m_configID.ToString());
		// Nothing happens if the UI camera or its Wnd_Draw child is missing.
		Camera uICamera = CRoot.GetInstance().GetCamera().GetUICamera();
		if (!(null == uICamera))
		{
			Transform transform = uICamera.transform.FindChild("Wnd_Draw");
			if (!(null == transform))
			{
				transform.SendMessage("OnOpenItemDetailWnd", this.m_configID, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void OnInitData(int configId, int num, int level)
	{
		this.m_configID = configId;
		level = ((level >= 1) ? level : 1);
		// The background sprite is "wp" followed by the quality level as an integer.
		this.m_bg.spriteName = "wp" + (int)CShopConfig.GetInstance().GetQualityLevel(configId);
		this.m_texture.gameObject.SetActive(false);
		// Cleared so Update loads the icon for the new id on the next frame.
		this.m_loadDone = false;
	}

	private bool LoadItemIcon()
	{
		string iconPath = CShopManager.GetIconPath(this.m_configID);
		UnityEngine.Object resource = IResourceManager.GetInstance().CreateResource(iconPath, true);
		if (null == resource)
		{
			Texture2D texture = IResourceManager.GetInstance().GetTexture("ui/personal/wait");
			if (null != texture)
			{
				this.m_texture.mainTexture = texture;
				float angle = Time.timeSinceLevelLoad;
				// Same spinner as uiDisplayDetail: one full turn per second.
				angle = 360f - 360f * (angle - Mathf.Floor(angle));
				this.m_texture.transform.localEulerAngles = new Vector3(0f, 0f, angle);
				this.m_texture.gameObject.SetActive(true);
			}
			return false;
		}
		Texture2D mainTexture = (Texture2D)resource;
		this.m_texture.mainTexture = mainTexture;
		this.m_texture.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
		this.m_texture.gameObject.SetActive(true);
		return true;
	}
}
