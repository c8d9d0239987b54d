/*
 * Singleton shopping cart: a list of CShopItemData plus running totals of price and diamonds,
 * where each entry counts its cost times itemAmount. AddItem merges by itemServerID up to 999 per
 * entry, Update sets amounts or replaces an entry, and Remove subtracts its entry from the totals.
 * Push, Remove and Clear raise the changed flag, which stays set until SetChanged(false).
 */
using System.Collections.Generic;

namespace ZaldaDor.Logic
{
public class CShopCartManager
{
    private int m_TotalPrice;
    private int m_TotalDiamond;
    private List<CShopItemData> m_list;
    private bool m_bChanged;
    	
	private static CShopCartManager s_Instance;
	/// <summary>
	/// -1 means no active entry. Remove resets it only when that exact index is removed; later
	/// indexes are not shifted down.
	/// </summary>
	private int m_ActiveIndex;

	private CShopCartManager()
	{
		m_TotalPrice = 0;
        m_TotalDiamond = 0;
        m_list = new List<CShopItemData>();
        m_bChanged = false;
		m_ActiveIndex = -1;
	}

	public static CShopCartManager GetInstance()
	{
        if (s_Instance != null) 
        {
            return s_Instance;
        }
        
        s_Instance = new CShopCartManager();

        return s_Instance;
	}

	public bool IfChanged()
	{
		return m_bChanged;
	}

	public void SetChanged(bool b)
	{
		m_bChanged = b;
	}

	public int GetActiveIndex()
	{
		return m_ActiveIndex;
	}

	public void SetActiveIndex(int index)
	{
		m_ActiveIndex = index;
	}
	
	public int GetTotalPrice()
	{
		return this.m_TotalPrice;
	}

    public int GetTotalDiamond()
    {
        return m_TotalDiamond;
    }
	
	public int GetCount()
	{
		return m_list.Count;
	}
	
	public CShopItemData GetItem(int index)
	{
 		if (0 > index || m_list.Count <= index) 
        {
         		return null;
        }

        return m_list[index];
	}

	public bool Exist(int serverID)
	{
	    for (int i = 0; i < m_list.Count; i++) 
        {
            if (serverID == m_list[i].itemServerID) 
            {
                return true;
            }
        }
        
        return false;
	}

    public void Push(CShopItemData data)
    {
        if (null != data) 
        {
            AddItem(data);
           
            SetChanged(true);
        }
    }

    /// <summary>
    /// With update true, the amounts of matching entries are replaced instead of added to.
    /// </summary>
    public void Push(CShopItemData data, bool update)
    {
        if (null != data) 
        {
            if (update)
            {
                Update(data);
            }
            else
            {
                AddItem(data);
            }

            SetChanged(true);
        }
    }

    /// <summary>
    /// Replaces the entry only when that slot holds the same itemServerID, then recomputes both
    /// totals from scratch; the changed flag is not touched.
    /// </summary>
    public void Update(CShopItemData data, int index)
    {
		if (index < 0 || index >= m_list.Count)
        {
			return;
        }

		if (m_list[index].itemServerID != data.itemServerID)
        {
			return;
        }

		m_list[index] = data;
		m_TotalPrice = 0;
        m_TotalDiamond = 0;
		
        foreach (CShopItemData item in m_list)
        {     
			m_TotalPrice += item.itemPrice * item.itemAmount;
            m_TotalDiamond += item.itemDiamond * item.itemAmount;
        }
    }

    public void Update(CShopItemData data)
    {
        m_TotalPrice = 0;
        m_TotalDiamond = 0;
        bool flag = false;

        // Every entry with the matching itemServerID gets the new amount, split entries included,
        // e.g. entries of 999 and 5 updated to 3 both become 3. Totals are summed in the same
        // pass, so they use the new amounts.
        foreach (CShopItemData item in m_list) 
        {
            if (item.itemServerID == data.itemServerID) 
            {
                item.itemAmount = data.itemAmount;

                flag = true;
            }

            m_TotalPrice += item.itemPrice * item.itemAmount;
            m_TotalDiamond += item.itemDiamond * item.itemAmount;
        }

        // With no match, the passed object itself is appended.
        if (!flag)
        {
            m_list.Add(data);
            m_TotalPrice += data.itemPrice * data.itemAmount;
            m_TotalDiamond += data.itemDiamond * data.itemAmount;
        }
    }

    public void AddItem(CShopItemData data)
    {
        m_TotalPrice = 0;
        m_TotalDiamond = 0;
        bool flag = false;

        foreach (CShopItemData item in m_list)
        {
            // Only entries below 999 absorb the new amount. Any overflow past 999 is carried in
            // data.itemAmount to later entries, and if nothing absorbs all of it, data is appended
            // with the remainder. Example: an entry at 995 plus 10 becomes 999, and data joins the
            // list with 5.
            if (item.itemServerID == data.itemServerID && item.itemAmount < 999)
            {
                item.itemAmount += data.itemAmount;

                if (item.itemAmount > 999)
                {
                    data.itemAmount = item.itemAmount - 999;
                    item.itemAmount = 999;
                }
                else
                {
                    flag = true;
                }
            }

            m_TotalPrice += item.itemPrice * item.itemAmount;
            m_TotalDiamond += item.itemDiamond * item.itemAmount;
        }

        if (!flag)
        {
            m_list.Add(data);
            m_TotalPrice += data.itemPrice * data.itemAmount;
            m_TotalDiamond += data.itemDiamond * data.itemAmount;

        }
    }
	
	/// <summary>
	/// Subtracts the entry's price and diamonds times its amount; an out-of-range index changes
	/// nothing in the list.
	/// </summary>
	public void Remove(int index)
	{
		if (index == m_ActiveIndex)
        {
			m_ActiveIndex = -1;
        }

		if (0 <= index && m_list.Count > index) 
        {
			m_TotalPrice -= m_list[index].itemPrice*m_list[index].itemAmount;
            m_TotalDiamond -= m_list[index].itemDiamond * m_list[index].itemAmount;
			m_list.RemoveAt(index);
			
            SetChanged(true);
        }
	}
	
	public void Clear()
	{
		// Clear leaves m_ActiveIndex unchanged.
		this.m_TotalPrice = 0;
        this.m_TotalDiamond = 0;

		this.m_list.Clear();
        this.m_list = new List<CShopItemData>();
		SetChanged(true);
	}
}
}
