using UnityEngine;
using ZaldaDor.Framework.URL;

// 挂在常驻的 uiCamera 上, 每帧启动 CURLManager 中等待的 URL 任务
public class CMonoWWW : MonoBehaviour
{
    void Update()
    {
        CURLManager.GetInstance().OnUpdate();
    }
}
