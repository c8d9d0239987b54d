using UnityEngine;

public class ImageNumberSet : MonoBehaviour 
{
    public ImageNumber[] m_uiNumberArr;	
	// Use this for initialization
	void Start () 
    {

    }
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    public void SetNumber(int number)
    {
        string str = number.ToString();
        char[] arr = str.ToCharArray();
        for (int i = 0; i < m_uiNumberArr.Length; ++i)
        { 
            if(null != m_uiNumberArr[i])
            {
                if (arr.Length == i + 1)
                {
                    m_uiNumberArr[i].gameObject.SetActive(true);
                    m_uiNumberArr[i].SetNumber(arr);
                }
                else
                {
                    m_uiNumberArr[i].gameObject.SetActive(false);
                }
            }
        }
    }

    public void SetNumber(string number)
    {
        char[] arr = number.ToCharArray();
        for (int i = 0; i < m_uiNumberArr.Length; ++i)
        {
            if (null != m_uiNumberArr[i])
            {
                if (arr.Length == i + 1)
                {
                    m_uiNumberArr[i].gameObject.SetActive(true);
                    m_uiNumberArr[i].SetNumber(arr);
                }
                else
                {
                    m_uiNumberArr[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
