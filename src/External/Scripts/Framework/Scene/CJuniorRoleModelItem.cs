/*
 * Supplies fixed default equipment IDs for a junior role's face, jacket, uppers and shoes, with
 * separate tables per sex. The singleton fills both tables once in its constructor.
 * GetDefaultModelItem then only reads them, keyed by the category's integer value.
 */
using System.Collections.Generic;

using ZaldaDor;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Logic;
using UnityEngine;

namespace ZaldaDor.Framework.Scene
{
    public class CJuniorRoleModelItem
    {
        protected Dictionary<int, int> m_male;
        protected Dictionary<int, int> m_female;
        static CJuniorRoleModelItem s_Instance;
        CJuniorRoleModelItem()
        {
            m_male = new Dictionary<int, int>();
            m_male.Add((int)enumModelCategory.CATEGORY_FACE, 10200005);
            m_male.Add((int)enumModelCategory.CATEGORY_JACKET, 10700038);
            m_male.Add((int)enumModelCategory.CATEGORY_UPPERS, 11300002);
            m_male.Add((int)enumModelCategory.CATEGORY_SHOES, 11500007);

            m_female = new Dictionary<int, int>();
            m_female.Add((int)enumModelCategory.CATEGORY_FACE, 20200004);
            m_female.Add((int)enumModelCategory.CATEGORY_JACKET, 20700019);
            m_female.Add((int)enumModelCategory.CATEGORY_UPPERS, 21300029);
            m_female.Add((int)enumModelCategory.CATEGORY_SHOES, 21500003);
        }

        public static CJuniorRoleModelItem GetInstance()
        {
            if (null != s_Instance)
            {
                return s_Instance;
            }

            s_Instance = new CJuniorRoleModelItem();
            return s_Instance;
        }

        /// <summary>
        /// Returns 0 for any category other than the four in the tables, e.g. asking for a category
        /// with no entry gives 0 for either sex.
        /// </summary>
        public int GetDefaultModelItem(bool ifMale, enumModelCategory cat)
        {
            Dictionary<int, int> dic = ifMale ? m_male : m_female;
            int model = 0;
            if (dic.TryGetValue((int)cat, out model))
            {
                dic = null;
                return model;
            }
            dic = null;
            return 0;
        }

    }
}
