/*
 * Wraps the scene model as a scene object. Its prefab is loaded when the SceneID user property
 * receives a value different from the stored one. A flag allows only one load request until
 * Destroy clears it, which is why Reload destroys first and then loads again from the stored
 * SceneID. Destroy also drops the cached prefab when the package system is in use. Submitting the
 * scene assigns the music clip named by the MusicId net property to the AudioSource under
 * MainCamera/Audio; IsMusicReady and PreLoadMusic check and request that same sound resource.
 */
using UnityEngine;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Logic;
namespace ZaldaDor.Framework.Scene
{
    public class CSceneModelObj : ISceneBaseObj
    {       
        public CSceneModelObj()
        {
            m_bSendLoadingTask = false;
        }
        override public void Reload()
        {
            // Destroy must come first because it resets the loading flag; without it, LoadingScene
            // would return at once and request nothing.
            Destroy();

            int sceneID = GetUserProperty().GetInt("SceneID", -1);

            // When SceneID is missing, the default -1 is returned and no load happens.
            if (0 <= sceneID)
            {
                LoadingScene(sceneID);   
            }
        }

        //销毁场景对象
        public override void Destroy()
        {
            // The path is captured before base.Destroy runs and is used afterwards to clear that
            // resource from the cache when packages are in use.
            string strModelPath = GetPrefabPath();

            base.Destroy();
            if (CResourceAdapter.GetInstance().IfUsePkgSystem() && !string.IsNullOrEmpty(strModelPath))
            {
                IResourceManager.GetInstance().ClearCache(strModelPath);
            }
            // Resetting the flag lets the next LoadingScene call issue a new prefab load.
            m_bSendLoadingTask = false;
        }

        public override enumSceneObjType GetObjType()
        {
            return enumSceneObjType.SCENE_OBJ_SCENE;
        }

        public override ServerSceneObjType GetServerType()
        {
            return ServerSceneObjType.Type_Scene;
        }
        protected override void OnUserPropChangeBefore(string key, IDataUnit newData)
        {
            if (0 == string.Compare("SceneID", key))
            {
                // A load starts when SceneID does not exist yet or differs from the incoming
                // value, so setting the same ID twice does not reload. newData is cast to
                // CDataInt, so a non-integer value under this key would throw.
                bool isDistinctSceneID = !GetUserProperty().Exist("SceneID") || (GetUserProperty().GetInt("SceneID", -1) != ((CDataInt) newData).Data);
                if (isDistinctSceneID)
                    LoadingScene(((CDataInt) newData).Data);
            }
        }

        protected override void OnUserPropChangeEnd(string key)
        {
            
        }

        protected override void OnNetPropChangeEnd(string key)
        {
        }

        public override void SubmitToScene()
        {
            if (!IsEnable())
            {
                return;
            }
            //需要Set ModelGameObject
            base.SubmitToScene();

            //处理场景音乐相关 (如果资源没有加载  是没办法加载过来)
            int musicId = GetNetProperty().GetInt("MusicId", 0);

            AudioClip clip = IResourceManager.GetInstance().CreateResource("Sound/" + musicId.ToString("D5"), false) as AudioClip;
            GameObject goFind = GameObject.Find("MainCamera/Audio");
            AudioSource pSource =(null!=goFind )?goFind.GetComponent<AudioSource>():null;
            // The clip is assigned only when both the AudioSource and the clip exist; if either is
            // missing, the same AudioSource error is logged, even when only the clip is null.
            if (null != pSource && null!=clip)
            {
                pSource.clip = clip;
                pSource.playOnAwake = false;
                // The clip is renamed to the five-digit ID, for example 00012.
                pSource.clip.name = musicId.ToString("D5");
                //修改音乐名字  
            }
            else
            {
                IHelp.GetLogManager().LogConsole("[Error]: Can't Find AudioSource!!");
            }
        }

        public bool IsMusicReady()
        {
            // This returns true only when MusicId exists, is non-zero, and its sound resource is
            // in the InMemory state; every other state returns false.
            if (!GetNetProperty().Check("MusicId"))
            {
                return false;
            }

            int musicId = GetNetProperty().GetInt("MusicId", 0);
            if (musicId == 0)
            {
                return false; //表示音乐没播放
            }
            
            enumResState state = IResourceManager.GetInstance().GetResState("Sound/" + musicId.ToString("D5"));
            //直接检测是否为InMemory
            if (enumResState.enumResState_InMemory == state)
            {
                return true;
            }

            return false;
        }

        public bool PreLoadMusic()
        {
            

            if (!GetNetProperty().Check("MusicId"))
            {
                return false;
            }

            int musicId = GetNetProperty().GetInt("MusicId", 0);
            
            // Only positive IDs issue a request. A true result means the request was made, not
            // that loading has finished; use IsMusicReady for that.
            if (0 < musicId)
            {
                string strResPath = "Sound/" + musicId.ToString("D5");
                //预加载音乐
                IResourceManager.GetInstance().CreateResource("Sound/" + musicId.ToString("D5"), true);
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Example: scene 3 at low quality gives scene/scene3/scene3low with packages and
        /// scene/scene3/Low/scene3Low without them. High quality gives scene/scene3/scene3 in both
        /// cases.
        /// </summary>
        public static string GetSceneModelPath(int nSceneID)
        {
            if (CResourceAdapter.GetInstance().IfUsePkgSystem())
            {
                if (!CAppOSHelp.IsHighQuality())
                {
                    return string.Format("scene/scene{0:D}/scene{1:D}low", nSceneID,nSceneID);
                }
                else
                {
                    return string.Format("scene/scene{0:D}/scene{1:D}", nSceneID, nSceneID);
                }
            }
            else
            {
                if (!CAppOSHelp.IsHighQuality())
                {
                    return string.Format("scene/scene{0:D}/Low/scene{1:D}Low", nSceneID, nSceneID);
                }
                else
                {
                    return string.Format("scene/scene{0:D}/scene{1:D}", nSceneID, nSceneID);
                }
            }
        }

        protected bool LoadingScene(int nSceneID)
        {
            // While a request is outstanding, any further call, even with another ID, does nothing
            // and still returns true; only Destroy clears the flag.
            if (m_bSendLoadingTask)
            {
                return true;
            }


            bool bCache = true;
            LoadFromPrefab(GetSceneModelPath(nSceneID), bCache);
            m_bSendLoadingTask = true;
            return true;
        }
        private bool m_bSendLoadingTask;
    }
}
