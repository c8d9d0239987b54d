/*
 * Empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;

public class LoveLogItem : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
