// Stand-in for NGUI's UIInput: an input field that keeps its text and shows it (or its default text when
// empty) on its label; a number field keeps digits only.
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public string defaultText = "";
    public string caratChar = "|";
    public bool showDefaultValueWhenEmpty;
    public bool isNumber;
    public Color activeColor = Color.white;

    UILabel mLabel;
    public UILabel label
    {
        get { if (mLabel == null) mLabel = GetComponentInChildren<UILabel>(); return mLabel; }
        set { mLabel = value; }
    }

    string mText = "";
    public string text
    {
        get { return mText; }
        set
        {
            mText = value ?? "";
            if (isNumber && mText != defaultText) mText = string.Concat(System.Linq.Enumerable.Where(mText, char.IsDigit));
            if (label != null) label.text = (mText.Length == 0 && showDefaultValueWhenEmpty) ? defaultText : mText;
        }
    }
}
