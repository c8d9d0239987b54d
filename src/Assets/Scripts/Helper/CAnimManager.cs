/*
 * Resolves animation clips through IResourceManager. Single clips live under Model/skeleton/.
 * Paired interaction clips are looked up by name in CMutualAnimManager, which supplies one sender
 * file and one receiver file for each combination of the two roles' sex values; these are joined
 * under its mutual root path.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Framework.Resource;

namespace ZaldaDor
{
    public static class CAnimManager
    {
        public static AnimationClip GetAnimClip(string name)
        {
            return ZaldaDor.Framework.Resource.IResourceManager.GetInstance().GetAnimationClip (
                "Model/skeleton/" + name);
        }

        /// <summary>
        /// Requests the same Model/skeleton/ path as GetAnimClip but discards the result, so
        /// nothing is returned to the caller.
        /// </summary>
        public static void GetAnimClipCache(string name)
        {
            IResourceManager.GetInstance().CreateResource("Model/skeleton/" + name, false);    
        }

        public static void GetMutualAnimClip(string name, int senderSex, int receiverSex, ref AnimationClip animClipS, ref AnimationClip animClipR)
        {
            CMutualAnimInfo info = CMutualAnimManager.GetInstance().GetMutualAnimInfo(name);
            // An unknown name returns early and leaves both ref clips as the caller passed them.
            if (info == null)
            {
                return;
            }

            string senderPath = string.Empty;
            string receiverPath = string.Empty;

            // Only sex 0 counts as male here, and any other value takes the other branch. For
            // example, sender 0 with receiver 1 picks the B2G pair.
            bool male1 = (senderSex == 0) ? true : false;
            bool male2 = (receiverSex == 0) ? true : false;

            if (male1)
            {
                if (male2)
                {
                    senderPath = info.m_senderB2B;
                    receiverPath = info.m_receiverB2B;
                }
                else
                {
                    senderPath = info.m_senderB2G;
                    receiverPath = info.m_receiverB2G;
                }
            }
            else
            {
                if (male2)
                {
                    senderPath = info.m_senderG2B;
                    receiverPath = info.m_receiverG2B;
                }
                else
                {
                    senderPath = info.m_senderG2G;
                    receiverPath = info.m_receiverG2G;
                }
            }

            // Paths take the form root + name + "/" + file, so the interaction name also acts as
            // its folder.
            string senderAnimPath = CMutualAnimManager.GetMutualRootPath() + name + "/" + senderPath;
            string receiverAnimPath = CMutualAnimManager.GetMutualRootPath() + name + "/" + receiverPath;

            animClipS = IResourceManager.GetInstance().GetAnimationClip(senderAnimPath);
            animClipR = IResourceManager.GetInstance().GetAnimationClip(receiverAnimPath);
        }
    }
}
