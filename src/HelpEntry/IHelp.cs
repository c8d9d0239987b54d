/*
 * Static shortcuts to the services held by the CRoot singleton, so callers need not chain
 * GetInstance and a getter themselves. Every call goes through CRoot.GetInstance, so the first use
 * of any of them creates the root and all its services.
 */
using UnityEngine;
using ZaldaDor.Camera;
using ZaldaDor.Net;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Framework.Location;

namespace ZaldaDor
{
    public static class IHelp
    {
        public static DanceMode.CBeatKeyManager GetBeatKeyManager()
        {
           // Returns null whenever no dance manager exists, which is the case outside the stage
           // and Introduction scenes.
           if(CRoot.GetInstance().GetDanceManager() != null )
           {
               return CRoot.GetInstance().GetDanceManager().GetBeatkeyManager();
           }

           return null;
        }

        public static ZaldaDor.Framework.Movie.CAnimSystem GetMovieSystem()
        {
            return CRoot.GetInstance().GetMovieSystem();
        }

        public static ISoundManager GetSoundManager()
        {
            return CRoot.GetInstance().GetSoundManager();
        }

        public static CSceneService GetSceneManager()
        {
            return CRoot.GetInstance().GetSceneService();
        }

        public static Framework.Scene.CMainRole GetMainRole()
        {
            // Goes through the scene service, so the result is whatever main role it currently
            // holds.
            return CRoot.GetInstance().GetSceneService().GetMainRole();
        }

        public static CEventManager GetEventManager()
        {
            return CRoot.GetInstance().GetEventManager();
        }

        public static CLogHelp GetLogManager()
        {
            return CRoot.GetInstance().GetLogService();
        }

        public static CAccManager GetAccManager()
        {
            return CRoot.GetInstance().GetAccManager();
        }

        public static CLocationManager GetLocationManager()
        {
            return CRoot.GetInstance().GetLocationManager();
        }

        public static UnityEngine.Camera GetUICamera()
        {
            return CRoot.GetInstance().GetCamera().GetUICamera() ;
        }
        public static UnityEngine.Camera Get3DSceneCamera()
        {
            // The active camera of the root's camera wrapper, which by default is the Camera.main
            // found when the root was created.
            return CRoot.GetInstance().GetCamera().GetActiveCamera() ;
        }
    }
}
