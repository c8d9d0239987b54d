using ZaldaDor;
using UnityEngine;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;

public class AmountWnd : MonoBehaviour
{
    public delegate void OnConfirmAmount(int configId, int amount, int index);

    public delegate void OnCancelAndExit();

    public UITexture m_ItemIcon;

    public UILabel m_ItemName;

    public UILabel m_ItemPrice;

    public UILabel m_TotalPrice;

    public UILabel m_CountForCal;

    public UILabel m_ItemCount;


    public UISprite m_CashIcon_0;
    public UISprite m_CashIcon_1;
    private int m_configId;

    private int m_amount;

    private int m_price;
    private bool m_bDiamond;

    private string m_iconPath;

    private OnConfirmAmount m_confirmHandler;

    private OnCancelAndExit m_cancelHandler;

    long m_pressTime;
    long m_pressTime_1;

    bool m_pressAdd;
    bool m_pressSubtrac;

    private int m_itemIndex = -1;

    public void SetListener(OnConfirmAmount confirmHandler, OnCancelAndExit cancelHandler)
    {
        m_confirmHandler = confirmHandler;
        m_cancelHandler = cancelHandler;
    }

    // Use this for initialization
    private void Start()
    {
        m_pressTime = 0L;
        m_pressTime_1 = 0L;

        m_pressAdd = false;
        m_pressSubtrac = false;
    }

    // Update is called once per frame
    private void Update()
    {
        if (!m_ItemIcon.gameObject.activeSelf)
        {
            LoadTexture();
        }

        if (m_pressAdd)
        {
            m_pressTime += (long)(Time.deltaTime * 1000.0f);
            m_pressTime_1 += (long)(Time.deltaTime * 1000.0f);

            if (m_pressTime_1 > 5000L)
            {
                if (m_pressTime > 1050L)
                {
                    UpdateAmount(m_amount + 10);
                    m_pressTime -= 50L;
                }
            }
            else if (m_pressTime > 1100L)
            {
                UpdateAmount(m_amount + 10);
                m_pressTime -= 100L;
            }
        }
        if (m_pressSubtrac)
        {
            m_pressTime += (long)(Time.deltaTime * 1000.0f);
            m_pressTime_1 += (long)(Time.deltaTime * 1000.0f);

            if (m_pressTime_1 > 5000L)
            {
                if (m_pressTime > 1050L)
                {
                    UpdateAmount(m_amount - 10);
                    m_pressTime -= 50L;
                }
            }
            else if (m_pressTime > 1100L)
            {
                UpdateAmount(m_amount - 10);
                m_pressTime -= 100L;
            }
        }
    }

    private void OnAdd()
    {
        UpdateAmount(m_amount + 1);
    }

    private void OnPressAdd()
    {
        m_pressTime = 0L;
        m_pressTime_1 = 0L;

        m_pressAdd = true;
        m_pressSubtrac = false;
    }

    private void OnReleaseAdd()
    {
        m_pressTime = 0L;
        m_pressTime_1 = 0L;

        m_pressAdd = false;
    }

    private void OnSubtract()
    {
        UpdateAmount(m_amount - 1);
    }

    private void OnPressSubtract()
    {
        m_pressTime = 0L;
        m_pressTime_1 = 0L;

        m_pressAdd = false;
        m_pressSubtrac = true;
    }

    private void OnReleaseSubtract()
    {
        m_pressTime = 0L;
        m_pressTime_1 = 0L;

        m_pressSubtrac = false;
    }

    private void OnConfirm()
    {
        if (m_confirmHandler != null)
        {
            m_confirmHandler(m_configId, m_amount,m_itemIndex);
        }
    }

    private void OnCancelAndClose()
    {
        if (m_cancelHandler != null)
        {
            m_cancelHandler();
        }
    }

    public void OpenWnd(int configId, int price, int count, string name, string iconPath,int index,bool bDiamond)
    {
        gameObject.SetActive(true);

        m_price = price;
        m_amount = count;
        m_configId = configId;
        m_iconPath = iconPath;
        m_itemIndex = index;
        m_ItemName.text = name;
        m_ItemPrice.text = m_price.ToString();

        m_pressTime = 0L;
        m_pressTime_1 = 0L;

        m_pressAdd = false;
        m_pressSubtrac = false;

        m_bDiamond = bDiamond;
        if(m_bDiamond)
        {
            m_CashIcon_0.spriteName = "icon_diamond";
            m_CashIcon_1.spriteName = "icon_diamond";
        }
        else
        {
            
            m_CashIcon_0.spriteName = "goldIcon";
            m_CashIcon_1.spriteName = "goldIcon";
        }
        UpdateAmount(m_amount);

        LoadTexture();
    }

    private bool LoadTexture()
    {
        Texture2D tex = IResourceManager.GetInstance().CreateResource(m_iconPath, false) as Texture2D;

        if (null != tex)
        {
            m_ItemIcon.mainTexture = tex;
            m_ItemIcon.gameObject.SetActive(true);
            return true;
        }

        m_ItemIcon.gameObject.SetActive(false);
        return false;
    }

    private void UpdateAmount(int newAmount)
    {
        if (newAmount < 1)
        {
            newAmount = 1;
        }
        else if (newAmount > 999)
        {
            newAmount = 999;
        }

        m_amount = newAmount;
        m_ItemCount.text = m_amount.ToString();
        m_CountForCal.text = m_amount.ToString();
        m_TotalPrice.text = (m_amount * m_price).ToString();
    }
}
