// The scenes of ZaldaDor, as the host builds them: no scene files exist, so each scene's root objects
// and the scripts on them are read off the code (the names it passes to GameObject.Find and the
// components it then asks for). The prefabs that the code loads by path are built the same way.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZaldaDor.Host
{
    public static partial class CSceneTable
    {
        private static Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        private static Dictionary<string, Func<GameObject>> s_Prefabs = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);

        static CSceneTable()
        {
            s_Scenes["start"] = BuildStart;
            AddLoginScenes();
            AddLobbyScenes();
        }

        static partial void AddLoginScenes();
        static partial void AddLobbyScenes();

        public static void Build(string sceneName)
        {
            Debug.Log("host: scene " + sceneName);
            Action build;
            if (s_Scenes.TryGetValue(sceneName, out build))
            {
                build();
            }
        }

        public static GameObject BuildPrefab(string path)
        {
            Func<GameObject> build;
            return s_Prefabs.TryGetValue(path, out build) ? build() : null;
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
