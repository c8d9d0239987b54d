/*
 * Wraps a resource id string, trimmed and lower-cased on construction, so ids that differ only in
 * case or surrounding whitespace compare equal and hash alike; null becomes the empty string.
 */
namespace ZaldaDor.Framework.Misc
{
    // 资源的唯一标识(资源表中的 guid 字串), 按值比较, 可作字典键
    public class CGUID
    {
        public static readonly CGUID Empty = new CGUID(string.Empty);

        private readonly string m_strGUID;

        public CGUID(string strGUID)
        {
            m_strGUID = (null != strGUID) ? strGUID.Trim().ToLower() : string.Empty;
        }

        public override bool Equals(object obj)
        {
            CGUID other = obj as CGUID;
            // Any object that is not a CGUID, including null, is unequal.
            return null != other && 0 == string.CompareOrdinal(m_strGUID, other.m_strGUID);
        }

        public override int GetHashCode()
        {
            return m_strGUID.GetHashCode();
        }

        public override string ToString()
        {
            return m_strGUID;
        }
    }
}
