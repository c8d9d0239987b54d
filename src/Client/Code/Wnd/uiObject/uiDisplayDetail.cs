/*
 * Shows one item's details. OnInit fills the name, fashion star value, validity text and title
 * from config. Update then keeps calling LoadIcon until the icon resource loads, showing a
 * spinning wait texture in the meantime.
 */
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Logic;
using System;
using UnityEngine;

public class uiDisplayDetail : MonoBehaviour
{
	public UITexture m_ItemIcon;

	public UILabel m_ItemName;

	public UILabel m_detail;

	public Transform m_FashionStar;

	public UILabel m_FashionValue;

	public UILabel m_Title;

	private bool _is_load;

	private int _config_id;

	private void Start()
	{
	}

	private void Update()
	{
		if (!this._is_load)
		{
			this._is_load = this.LoadIcon();
		}
	}

	/// <summary>
	/// Clearing _is_load makes Update retry the icon for the new config id.
	/// </summary>
	private void OnInit(int config_id)
	{
		this._is_load = false;
		this._config_id = config_id;
		this.m_ItemName.text = CShopConfig.GetInstance().GetName(config_id);
		this.m_FashionStar.gameObject.SetActive(true);
		this.m_FashionValue.text = CShopConfig.GetInstance().GetFashionStarValue(config_id).ToString();
		this.m_detail.text = CTextHelp.GetInstance().GetText("valid_day_999");
		this.m_Title.text = CTextHelp.GetInstance().GetText("DrawDetailTitle");
	}

	private bool LoadIcon()
	{
		string iconPath = CShopManager.GetIconPath(this._config_id);
		UnityEngine.Object resource = IResourceManager.GetInstance().CreateResource(iconPath, true);
		if (null == resource)
		{
			Texture2D texture = IResourceManager.GetInstance().GetTexture("ui/personal/wait");
			if (null != texture)
			{
				this.m_ItemIcon.mainTexture = texture;
				// Spins one full turn per second: the fractional part of the time maps from 360
				// down to 0 degrees, so 2.25 s gives 270.
				float angle = Time.timeSinceLevelLoad;
				angle = 360f - 360f * (angle - Mathf.Floor(angle));
				this.m_ItemIcon.transform.localEulerAngles = new Vector3(0f, 0f, angle);
				this.m_ItemIcon.gameObject.SetActive(true);
			}
			return false;
		}
		Texture2D mainTexture = (Texture2D)resource;
		this.m_ItemIcon.mainTexture = mainTexture;
		// The rotation is reset so the real icon is not left at the spinner's angle.
		this.m_ItemIcon.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
		this.m_ItemIcon.gameObject.SetActive(true);
		return true;
	}

	private void OnClose()
	{
		base.gameObject.SetActive(false);
	}
}
