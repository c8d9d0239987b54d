/*
 * Keeps an integer only as its XOR with a random key. Get XORs the key back, and each Set draws a
 * new key. For example, 5 with key 3 is stored as 6, and 6 ^ 3 gives 5 again.
 */
namespace ZaldaDor.Framework.Misc
{
    // 内存中加密保存的整数(防内存修改): 每次写入换一个随机密钥
    public class CEncrptHelp_Int
    {
        /// <summary>
        /// A single Random is shared by all instances.
        /// </summary>
        private static System.Random s_Random = new System.Random();

        private int m_Key;
        private int m_Encrypted;

        public CEncrptHelp_Int()
        {
            Set(0);
        }

        public int Get()
        {
            return m_Encrypted ^ m_Key;
        }

        public void Set(int val)
        {
            // The upper bound is exclusive, so the key is never int.MaxValue.
            m_Key = s_Random.Next(int.MinValue, int.MaxValue);
            m_Encrypted = val ^ m_Key;
        }
    }
}
