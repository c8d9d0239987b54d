/*
 * Fills one contribution-shop slot from a ContriShopItemData and handles its buy and detail
 * clicks. Init picks the visible tags from data.tag and gets the icon path and name from the shop
 * config or the prop manager, depending on the id. It then starts the icon load and shows or hides
 * the price according to guild level. If the icon is not ready yet, Update keeps retrying until
 * SetTextureIcon reports success. OnClickBuy repeats the level and contribution checks before
 * passing the purchase to ContriShopManager.ShowBuy, so Init must run before any click.
 */
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using ZaldaDor;
using UnityEngine;

public class ContriShopCellItem : MonoBehaviour
{
    public GameObject mTimeTag;
    public GameObject mNumTag;
    public UITexture mTexture;
    public UILabel mBuyNumLabel;
    public UILabel mNameLabel;
    public UILabel mContriLabel;
    public UILabel mTimeLabel;
    public UILabel mNumLabel;
    public UILabel mDesLabel;
    public GameObject mContri;
    private bool mLoaded;
    private ContriShopItemData mData;
    private string mPath = string.Empty;
    private string mName = string.Empty;

    public ContriShopCellItem()
    {
    }

    public void Init(ContriShopItemData data)
    {
        this.mData = data;
        // Tag 2 shows no tag, 11 shows the time tag and 12 shows the remaining-count tag. Any
        // other value leaves the earlier visibility as it was.
        if (this.mData.tag == 2)
        {
            this.mTimeTag.SetActive(false);
            this.mNumTag.SetActive(false);
            this.mTimeLabel.gameObject.SetActive(false);
            this.mNumLabel.gameObject.SetActive(false);
        }
        else if (this.mData.tag == 11)
        {
            this.mTimeTag.SetActive(true);
            this.mNumTag.SetActive(false);
            this.mTimeLabel.gameObject.SetActive(true);
            this.mNumLabel.gameObject.SetActive(false);
        }
        else if (this.mData.tag == 12)
        {
            this.mTimeTag.SetActive(false);
            this.mNumTag.SetActive(true);
            this.mTimeLabel.gameObject.SetActive(false);
            this.mNumLabel.gameObject.SetActive(true);
        }
        // Both labels get text whatever the tag is; the tag only decides which one is visible.
        this.mTimeLabel.text = this.mData.time;
        this.mNumLabel.text = this.mData.leftNum.ToString();
        string name;
        // Ids at or above 0x989680 (10,000,000) come from the shop config; lower ids come from the
        // prop manager.
        if (this.mData.id >= 0x989680)
        {
            this.mPath = CShopManager.GetIconPath(this.mData.id);
            name = CShopConfig.GetInstance().GetName(this.mData.id);
        }
        else
        {
            this.mPath = CPropManager.GetIconPath(this.mData.id);
            name = CPropManager.GetName(this.mData.id);
        }
        // The result is kept so Update can retry the load until it succeeds.
        this.mLoaded = CMiscHelp.SetTextureIcon(this.mTexture, this.mPath, new Vector3(100f, 100f, 1f));
        this.mBuyNumLabel.text = this.mData.buyNum.ToString();
        this.mNameLabel.text = name;
        this.mName = name;
        this.mContriLabel.text = this.mData.needContri.ToString();
        // Too little contribution only colours the price red; buying is refused later, in
        // OnClickBuy.
        if (ContriShopManager.GetInstance().MyContri < this.mData.needContri)
        {
            this.mContriLabel.color = NGUITools.ParseColor(ColorMap.GetColorValue("red"), 0);
        }
        CGuild guild2 = CGuildManager.GetInstance().GetSelfGuild();
        // When the guild level is high enough, the price shows. Otherwise the price is hidden and
        // a level-requirement message takes its place.
        if (guild2.Data.GuildLevel >= this.mData.needLevel)
        {
            this.mContriLabel.gameObject.SetActive(true);
            this.mDesLabel.gameObject.SetActive(false);
            this.mContri.SetActive(true);
        }
        else
        {
            this.mContriLabel.gameObject.SetActive(false);
            this.mContri.SetActive(false);
            this.mDesLabel.gameObject.SetActive(true);
            GameObject gameObject = this.mDesLabel.gameObject;
            gameObject.transform.localPosition += new Vector3(0f, 30f, 0f);
            string text = CTextHelp.GetInstance().GetText("contri_shop_dance_level");
            // needLevel is inserted into the localized template.
            string str2 = string.Format(text, this.mData.needLevel);
            this.mDesLabel.text = str2;
        }
    }

    private void OnClickBuy()
    {
        CGuild guild = CGuildManager.GetInstance().GetSelfGuild();
        // The level is checked before contribution, so only one hint shows even when both fail.
        if (guild.Data.GuildLevel < this.mData.needLevel)
        {
            string text = CTextHelp.GetInstance().GetText("contri_level_error");
            CMsgManager.GetInstance().PushHint(text, true);
        }
        else if (ContriShopManager.GetInstance().MyContri < this.mData.needContri)
        {
            string str2 = CTextHelp.GetInstance().GetText("contri_shop_error");
            CMsgManager.GetInstance().PushHint(str2, true);
        }
        else
        {
            // The already-loaded texture and resolved name are passed on so the confirmation panel
            // can show them.
            ContriShopManager.GetInstance().ShowBuy(this.mData.id, this.mData.buyNum, this.mTexture.mainTexture, this.mName, this.mData.needContri);
        }
    }

    private void OnClickDetail()
    {
        ContriShopManager.GetInstance().ShowDetail(this.mData.id);
    }

    private void Update()
    {
        // Retries every frame until the icon reports loaded.
        if (!this.mLoaded)
        {
            this.mLoaded = CMiscHelp.SetTextureIcon(this.mTexture, this.mPath, new Vector3(100f, 100f, 1f));
        }
    }
}
