using UnityEngine;
using ZaldaDor;
using ZaldaDor.Config;
using ZaldaDor.Logic;
using ZaldaDor.NET;
using ZaldaDor.Framework.UIEvent;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Platform;
using ZaldaDor.Framework.Render;

public class LoveLogItem : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
