using UnityEngine;

// A number drawn with digit sprites (prefix + digit), one sprite a digit.
public class ImageNumber : MonoBehaviour
{
    public UISprite[] m_Digits;
    public string m_Prefix = string.Empty;

    public void SetNumber(char[] digits)
    {
        for (int i = 0; i < m_Digits.Length && i < digits.Length; i++)
        {
            m_Digits[i].spriteName = m_Prefix + digits[i];
        }
    }
}
