/*
 * Empty component: its constructor, Start and Update do nothing.
 */
using UnityEngine;

public class uiEmotionPage : MonoBehaviour
{
    public uiEmotionPage()
    {
    }

    private void Start()
    {
    }

    private void Update()
    {
    }
}
