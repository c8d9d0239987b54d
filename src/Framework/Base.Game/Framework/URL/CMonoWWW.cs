using UnityEngine;
using ZaldaDor.Framework.URL;
using ZaldaDor.Framework.Thread;

// 挂在常驻的 uiCamera 上, 每帧启动 CURLManager 中等待的 URL 任务, 并把后台线程已完成的消息交回主线程
// (读取场景的完整下载 CLoadingPersonalDownLoad 不驱动 CRoot, 资源下载的结果也要在那里交回)
public class CMonoWWW : MonoBehaviour
{
    void Update()
    {
        CURLManager.GetInstance().OnUpdate();
        CThreadManager.GetInstance().OnUpdate();
    }
}
