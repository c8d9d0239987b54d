// The scenes of ZaldaDor, as the host builds them: no scene files exist, so each scene's root objects
// and the scripts on them are read off the code (the names it passes to GameObject.Find and the
// components it then asks for).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZaldaDor.Host
{
    public static class CSceneTable
    {
        private static Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>()
        {
            { "start", BuildStart },
        };

        public static void Build(string sceneName)
        {
            Debug.Log("host: scene " + sceneName);
            Action build;
            if (s_Scenes.TryGetValue(sceneName, out build))
            {
                build();
            }
        }

        // 启动场景: 版本检查、自动更新、公告与服务器列表
        private static void BuildStart()
        {
            GameObject logo = new GameObject("logoState");
            CAutoUpdate autoUpdate = logo.AddComponent<CAutoUpdate>();
            autoUpdate.m_LoginTarget = logo.transform;
            CVersionWWW versionWWW = logo.AddComponent<CVersionWWW>();
            versionWWW.m_AutoUpdate = autoUpdate;
            logo.AddComponent<logoState>();
        }
    }
}
