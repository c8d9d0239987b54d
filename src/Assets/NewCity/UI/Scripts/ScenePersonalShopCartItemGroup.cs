using UnityEngine;

// A row of the shopping cart list: three items.
public class ScenePersonalShopCartItemGroup : MonoBehaviour
{
    public ScenePersonalShopCartItem m_Obj0;
    public ScenePersonalShopCartItem m_Obj1;
    public ScenePersonalShopCartItem m_Obj2;

    public void SetIndexVal(int index)
    {
        m_Obj0.SetShopCartIndex(3 * index);
        m_Obj1.SetShopCartIndex(3 * index + 1);
        m_Obj2.SetShopCartIndex(3 * index + 2);
    }
}
