/*
 * Starts the device location service in InitLocation. On a later TrySendMyLocation, once the
 * service is running, it sends the latitude and longitude in one custom message and stops the
 * service. m_bSent limits this to one send per InitLocation.
 */
using UnityEngine;

namespace ZaldaDor.Framework.Location
{
    // 地理位置: 登录时开启定位, 进入大厅后上传一次经纬度(供"附近的人"使用)
    public class CLocationManager
    {
        private bool m_bSent;

        public CLocationManager()
        {
            m_bSent = false;
        }

        // 用户允许时开启定位服务
        public void InitLocation()
        {
            m_bSent = false;
            // The service starts only when the user allows it and it is stopped, so a repeated
            // call leaves a starting or running service alone.
            if (Input.location.isEnabledByUser && LocationServiceStatus.Stopped == Input.location.status)
            {
                Input.location.Start();
            }
        }

        // 定位成功且尚未上传时, 上传我的经纬度
        public bool TrySendMyLocation()
        {
            // While the service is still starting or has failed this returns false, so a caller
            // can try again on a later frame.
            if (m_bSent || LocationServiceStatus.Running != Input.location.status)
            {
                return false;
            }

            LocationInfo info = Input.location.lastData;
            CDataArray data = new CDataArray();
            data.Push((int)ZaldaDor.Net.CustomClient.CustomClient_Submit_My_Global_Position);
            data.Push(info.latitude);
            data.Push(info.longitude);
            data.Flush();

            m_bSent = true;
            Input.location.Stop();
            return true;
        }
    }
}
