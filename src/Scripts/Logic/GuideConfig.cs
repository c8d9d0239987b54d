/*
 * Loads the guide configuration XML on the first lookup and indexes it as modules keyed by id,
 * each holding its steps in file order. Every public method reaches the data through
 * _GetModuleInfo, which calls _LoadConfig whenever the dictionary is null or empty, so callers
 * need no separate setup call. A missing module or step gives a neutral default: an empty string,
 * false, or a step count of zero. IsNeedSave is the exception and defaults to true. After loading,
 * SetSwitchSceneState is the only method that changes the cached data, clearing one step's
 * switch-scene flag.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Logic
{
    /// <summary>
    /// Config info of all guides
    /// </summary>
    public static class CGuideConfig
    {
        #region GuideStepNode Class
        /// <summary>
        /// Guide Step Node
        /// </summary>
        private class GuideStepNode
        {
            /// <summary>
            /// Stays -1 for a node not filled from config; FindStep never matches it because it
            /// only searches for positive ids.
            /// </summary>
            public int ID;                          //id
            /// <summary>
            /// True only when the step element's needSave value equals 1; a missing value falls
            /// back to 0 and gives false.
            /// </summary>
            public bool NeedSave;                   //Is need save
            public bool NeedSwitchScene;            //Is need switch scene
            /// <summary>
            /// MethodHost and MethodClass are filled together by splitting methodTarget at its last
            /// '/'; both stay empty when methodTarget is absent.
            /// </summary>
            public string MethodHost;               //class path of static method
            public string MethodClass;              //class name of static method
            public string MethodName;               //name of method
            public string DialogueContent;          //dialogue text

            public GuideStepNode()
            {
                ID = -1;
                NeedSave = false;
                NeedSwitchScene = false;
                MethodHost = string.Empty;
                MethodClass = string.Empty;
                MethodName = string.Empty;
                DialogueContent = string.Empty;
            }
        }
        #endregion

        #region GuideModuleNode Class
        /// <summary>
        /// Guide Module Node
        /// </summary>
        private class GuideModuleNode
        {
            public int ID;                                    //id
            public string Desc;                               //description
            /// <summary>
            /// Kept in file order, but FindStep looks steps up by their ID field rather than by
            /// position in this list.
            /// </summary>
            public List<GuideStepNode> GuideSteps;            //Guide Step List

            public GuideModuleNode()
            {
                ID = -1;
                Desc = string.Empty;
                GuideSteps = new List<GuideStepNode>();
            }

            /// <summary>
            /// Rejects any stepID outside 1..GuideSteps.Count before searching, so a module's step
            /// ids are expected to run from 1 upward. Example: with three steps, FindStep(3)
            /// searches and returns the node whose ID is 3, while FindStep(4) or FindStep(0)
            /// returns null at once; an empty module returns null for every id.
            /// </summary>
            public GuideStepNode FindStep(int stepID)
            {
                int stepCount = GuideSteps.Count;
                if (0 == stepCount || stepID <= 0 || stepID > stepCount)
                {
                    return null;
                }
                //find in stepCount
                return GuideSteps.Find(delegate(GuideStepNode curNode)
                {
                    return curNode.ID == stepID;
                });
            }
        }
        #endregion

        #region Static Members
        /// <summary>
        /// Maps module id to module node. Stays null until the first lookup, and _LoadConfig clears
        /// and refills it on every reload.
        /// </summary>
        private static Dictionary<int, GuideModuleNode> s_GuideInfo;
        /// <summary>
        /// Resource path used both to create the TextAsset and to clear its cache after parsing.
        /// </summary>
        private static readonly string CONFIG_PATH = "Config/guideCfg";
        #endregion

        /// <summary>
        /// Get step count info
        /// </summary>
        /// <param name="destModule"></param>
        /// <returns></returns>
        public static int GetStepCount(int destModule)
        {
            GuideModuleNode targetModNode = _GetModuleInfo(destModule);
            // An unknown module reports 0 steps; CGuideManager.NextStep treats any step number
            // above this count as the end of the module.
            return null != targetModNode ? targetModNode.GuideSteps.Count : 0;
        }

        /// <summary>
        /// Is need save step info
        /// </summary>
        /// <param name="destModule"></param>
        /// <param name="destStep"></param>
        /// <returns></returns>
        public static bool IsNeedSave(int destModule, int destStep)
        {
            //find in dictionary
            GuideStepNode targetNode = _GetStepInfo(destModule, destStep);            
            // A missing step defaults to true here, while the other getters fall back to false or
            // an empty string.
            return null != targetNode ? targetNode.NeedSave : true;
        }

        /// <summary>
        /// Is need switch scene
        /// </summary>
        /// <param name="destModule"></param>
        /// <param name="destStep"></param>
        /// <returns></returns>
        public static bool IsNeedSwitchScene(int destModule, int destStep)
        {
            //find in dictionary
            GuideStepNode targetNode = _GetStepInfo(destModule, destStep);
            return null != targetNode ? targetNode.NeedSwitchScene : false;
        }

        /// <summary>
        /// Get Method Host
        /// </summary>
        /// <param name="destModule"></param>
        /// <param name="destStep"></param>
        /// <returns></returns>
        public static string GetMethodHost(int destModule, int destStep)
        {
            //find in dictionary
            GuideStepNode targetNode = _GetStepInfo(destModule, destStep);
            return null != targetNode ? targetNode.MethodHost : string.Empty;
        }

        /// <summary>
        /// Get Method Class
        /// </summary>
        /// <param name="destModule"></param>
        /// <param name="destStep"></param>
        /// <returns></returns>
        public static string GetMethodClass(int destModule, int destStep)
        {
            //find in dictionary
            GuideStepNode targetNode = _GetStepInfo(destModule, destStep);
            return null != targetNode ? targetNode.MethodClass : string.Empty;
        }

        /// <summary>
        /// Get Method Name
        /// </summary>
        /// <param name="destModule"></param>
        /// <param name="destStep"></param>
        /// <returns></returns>
        public static string GetMethodName(int destModule, int destStep)
        {
            //find in dictionary
            GuideStepNode targetNode = _GetStepInfo(destModule, destStep);
            return null != targetNode ? targetNode.MethodName : string.Empty;
        }

        /// <summary>
        /// Get Dialogue Content
        /// </summary>
        /// <param name="destModule"></param>
        /// <param name="destStep"></param>
        /// <returns></returns>
        public static string GetDialogueContent(int destModule, int destStep)
        {
            //find in dictionary
            GuideStepNode targetNode = _GetStepInfo(destModule, destStep);
            return null != targetNode ? targetNode.DialogueContent : string.Empty;
        }

        public static void SetSwitchSceneState(int destModule, int destStep)
        {
            // Clears the flag in the cached node only, so IsNeedSwitchScene returns false for this
            // step until the config is reloaded.
            GuideStepNode targetNode = _GetStepInfo(destModule, destStep);
            if (null != targetNode && targetNode.NeedSwitchScene)
            {
                targetNode.NeedSwitchScene = false;
            }
        }

        /// <summary>
        /// Get Step Info
        /// </summary>
        /// <param name="destModule"></param>
        /// <param name="destStep"></param>
        /// <returns></returns>
        private static GuideStepNode _GetStepInfo(int destModule, int destStep)
        {
            //find in dictionary
            GuideModuleNode targetModNode = _GetModuleInfo(destModule);
            // A missing module and an out-of-range step both end as null, which the public getters
            // turn into their defaults.
            return null != targetModNode ? targetModNode.FindStep(destStep) : null;
        }

        /// <summary>
        /// Get Module Info
        /// </summary>
        /// <param name="destModule"></param>
        /// <returns></returns>
        private static GuideModuleNode _GetModuleInfo(int destModule)
        {
            //Load config
            if (null == s_GuideInfo || 0 == s_GuideInfo.Count)
            {
                // Reloads whenever the dictionary is null or empty, so a load that added no
                // modules is tried again on every lookup instead of being remembered.
                _LoadConfig();
            }

            //find in dictionary
            GuideModuleNode targetNode = null;
            // The null test is needed because _LoadConfig can return before the dictionary is
            // first created, for example when the asset is missing. The bool that _LoadConfig
            // returns is not consulted here.
            if (null != s_GuideInfo && s_GuideInfo.TryGetValue(destModule, out targetNode))
            {
                return targetNode;
            }
            return null;
        }

        /// <summary>
        /// Load Config
        /// </summary>
        /// <returns></returns>
        private static bool _LoadConfig()
        {
            // Reads the config through the resource manager; a missing asset is logged and leaves
            // s_GuideInfo as it was.
            TextAsset configAsset = (TextAsset) IResourceManager.GetInstance().CreateResource(CONFIG_PATH, false);
            if (null == configAsset)
            {
                IHelp.GetLogManager().LogConsole("[Error]:Can't Load GuildeConfig File!");
                return false;
            }

            try
            {
                XmlNodeList moduleNodes = null;
                XmlDocument xml = new XmlDocument();
                if (null != xml)
                {
                    xml.LoadXml(configAsset.text);
                    XmlElement rootElem = xml.DocumentElement;
                    // Each child of the root element is read as one module, and each child of a
                    // module element as one step.
                    moduleNodes = null != rootElem ? rootElem.ChildNodes : null;
                }
                if (null == moduleNodes)
                {
                    return false;
                }

                // Reused and cleared rather than merged, so a reload replaces every module from
                // the previous load.
                if (null == s_GuideInfo)
                {
                    s_GuideInfo = new Dictionary<int, GuideModuleNode>();
                }
                else
                {
                    s_GuideInfo.Clear();
                }

                for (int i = 0, moduleCnt = moduleNodes.Count; i < moduleCnt; ++i)
                {
                    GuideModuleNode curModNode = new GuideModuleNode();
                    XmlElement moduleElem = moduleNodes.Item(i) as XmlElement;
                    XmlNodeList stepNodes = moduleNodes.Item(i).ChildNodes;
                    // Module and step ids default to -1 when the value is missing.
                    curModNode.ID = CMiscHelp.GetXmlElemInt(moduleElem, "id", -1);
                    curModNode.Desc = CMiscHelp.GetXmlElemString(moduleElem, "desc", string.Empty);

                    for (int j = 0, stepCnt = stepNodes.Count; j < stepCnt; ++j)
                    {
                        XmlElement stepElem = stepNodes.Item(j) as XmlElement;
                        GuideStepNode stepNode = new GuideStepNode();
                        stepNode.ID = CMiscHelp.GetXmlElemInt(stepElem, "id", -1);
                        // Only the value 1 turns these flags on; 0, 2 or a missing value all give
                        // false.
                        stepNode.NeedSave = 1 == CMiscHelp.GetXmlElemInt(stepElem, "needSave", 0);
                        stepNode.NeedSwitchScene = 1 == CMiscHelp.GetXmlElemInt(stepElem, "needSwitchScene", 0);

                        //find method info
                        stepNode.MethodHost = string.Empty;
                        stepNode.MethodClass = string.Empty;
                        string target = CMiscHelp.GetXmlElemString(stepElem, "methodTarget", string.Empty);
                        if (!string.IsNullOrEmpty(target))
                        {
                            // Splits at the last '/': for example "A/B/C" gives MethodHost "A/B"
                            // and MethodClass "C".
                            int idx = target.LastIndexOf('/');
                            stepNode.MethodHost = target.Substring(0, idx);
                            stepNode.MethodClass = target.Substring(idx + 1);
                        }
                        stepNode.MethodName = CMiscHelp.GetXmlElemString(stepElem, "methodName", string.Empty);
                        stepNode.DialogueContent = CMiscHelp.GetXmlElemString(stepElem, "dialogueContent", string.Empty);
                        
                        //add current step into target module
                        curModNode.GuideSteps.Add(stepNode);
                    }

                    //add module node into dictionary
                    s_GuideInfo.Add(curModNode.ID, curModNode);
                }
            }
            catch (Exception e)
            {
                // Any parse error is written to the log file, including a repeated module id that
                // Dictionary.Add rejects; modules added before the error stay in s_GuideInfo.
                IHelp.GetLogManager().LogFile(e.ToString());
            }
            finally
            {
                // ClearCache is called for CONFIG_PATH whether parsing succeeded, failed or
                // returned early inside the try block.
                IResourceManager.GetInstance().ClearCache(CONFIG_PATH);
            }
            return true;
        }
    }
}
