/*
 * Buffers item-gain entries and groups them into batches for an item-get display panel. Pushed
 * entries collect in a pending list. Each time that list reaches five entries it is copied as one
 * group onto the end of a queue, and any assignment to IsEnd flushes a shorter remainder as its
 * own group. OnTryExecuteHead finds or creates the panel under the UI camera and starts its
 * uiMonoItemGet script, while GetItemList hands groups out oldest first. All state lives in one
 * lazily created instance, so queued groups persist from one showing to the next.
 */
using System.Collections.Generic;

using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using UnityEngine;

namespace ZaldaDor.Logic
{
    /// <summary>
    /// 获得道具的广播管理器
    /// 这不是一个一次性的manager
    /// 调用PushWndInfoList进行广播，满五个会生成一个组，add到m_itemGroupList链表中
    /// OnTryExecuteHead打开展示界面，并且检查m_itemGroupList是否为空
    /// 如果m_itemGroupList为空则将end状态置为true
    /// 设置IsEnd时，当前未满五个的道具会被切成一个新组
    /// </summary>
    ///
    public class GetItemWndManager
    {
        private GetItemWndManager()
        {
            m_itemWndList = new List<CDataArray>();
            m_itemGroupList = new LinkedList<List<CDataArray>>();
            // The lists above must be created first, because the IsEnd setter reads m_itemWndList.
            // Starting at true makes OnTryExecuteHead return false until something sets IsEnd to
            // false.
            this.IsEnd = true;    //忽略第一次Play可能造成的阻塞
            IsItemEffectShowing = false;
            _is_item_end_showing = true;
        }

        /// <summary>
        /// 取得对象
        /// </summary>
        /// <returns></returns>
        public static GetItemWndManager GetInstance()
        {
            if (s_instance != null)
                return s_instance;
            s_instance = new GetItemWndManager();
            return s_instance;
        }

        /// <summary>
        /// 加入itemList列表,和PushWndInfoList作用类似，不能随便用
        /// </summary>
        /// <param name="item_data">用menubase中的方法进行push</param>
        public void PushWndIntoList(CDataArray item_data)
        {
            // Grouping fires only when the count equals MAX_ITEMS exactly, and ChangeListToGroup
            // empties the list each time, so the pending count never passes five. Example: seven
            // pushes give one queued group of five and leave two pending until IsEnd is assigned.
            m_itemWndList.Add(item_data);
            if (m_itemWndList.Count == MAX_ITEMS)
                ChangeListToGroup();
        }

        /// <summary>
        /// 直接传递参数，将参数push到管理器中
        /// </summary>
        /// <param name="config_id"></param>
        /// <param name="item_count"></param>
        /// <param name="valid"></param>
        public void PushWndInfoList(int config_id, int item_count, int valid)
        {
            // Each entry is a three-element array pushed in a fixed order: config id, then count,
            // then the valid flag.
            CDataArray push_list = new CDataArray();
            push_list.Push(config_id);
            push_list.Push(item_count);
            push_list.Push(valid);//0表示鉴定物品

            PushWndIntoList(push_list);
        }

        /// <summary>
        /// 在lobby组件中进行调用
        /// 如果end为true则直接跳出，否则打开道具展示界面并开始播放
        /// </summary>
        public bool OnTryExecuteHead()
        {
            // Nothing is shown while IsEnd is true.
            if (this.IsEnd)
                return false;

            //组列表为空时将end置为true
            if (m_itemGroupList.Count == 0)
                this.IsEnd = true;

            UnityEngine.Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();

            if (uiCamera == null)
                return false;

            // The panel is looked up by name among the camera's direct children. When it is
            // missing, it is instantiated from the prefab, attached, reset in position, scale and
            // rotation, and renamed, so the next call finds it instead of creating another.
            Transform found_obj = uiCamera.transform.Find(m_itemPanelName);
            if (found_obj == null)
            {
                GameObject pfb = IResourceManager.GetInstance().GetGameObj(m_itemPanelPfb);
                GameObject child_obj = CMiscHelp.Instantiate(pfb) as GameObject;

                // 挂到UI相机下
                child_obj.transform.parent = uiCamera.transform;
                child_obj.transform.localPosition = new Vector3(0, 0, -15);
                child_obj.transform.localScale = Vector3.one;
                child_obj.transform.localRotation = Quaternion.identity;
                child_obj.name = m_itemPanelName;

                found_obj = child_obj.transform;
            }
            uiMonoItemGet effect_script = found_obj.GetComponent<uiMonoItemGet>();
            // Without a uiMonoItemGet component the call fails and IsItemEffectShowing is left
            // unchanged.
            if (effect_script == null)
                return false;

            this.IsItemEffectShowing = true;
            effect_script.Init();

            return true;
        }

        //pop掉第一个组
        public List<CDataArray> GetItemList()
        {
            // Returns null when the queue is empty; otherwise it removes and returns the oldest
            // group.
            List<CDataArray> list = null;
            if (m_itemGroupList.Count != 0)
            {
                list = m_itemGroupList.First.Value;
                m_itemGroupList.RemoveFirst();
            }

            return list;
        }

        //获得组列表中的节点数目
        public int GetItemListCount()
        {
            return m_itemGroupList.Count;
        }

        public bool IsEnd
        {
            get { return _is_item_end_showing; }
            set
            {
                // Any assignment, true or false, moves pending items into a new group first, so a
                // partial batch is kept when the end flag changes.
                if(m_itemWndList.Count != 0)
                    ChangeListToGroup();
                _is_item_end_showing = value;
            }
        }
        
        private void ChangeListToGroup()
        {
            // A fresh list is built because m_itemWndList is cleared and reused right after, so
            // queued groups never share storage with the pending list.
            List<CDataArray> temp_list = new List<CDataArray>();
            temp_list.AddRange(m_itemWndList);
            m_itemGroupList.AddLast(temp_list);
            m_itemWndList.Clear();
        }

        //每组道具的数量
        const int MAX_ITEMS = 5;
        const string m_itemPanelName = "uiItemGet";
        const string m_itemPanelPfb = "Prefab/uiItemGet";

        //道具list
        List<CDataArray> m_itemWndList;

        //节点为一个长度不固定的数组,表示一个广播
        LinkedList<List<CDataArray>> m_itemGroupList;

        bool _is_item_end_showing;
        static GetItemWndManager s_instance;

        /// <summary>
        /// Set true in OnTryExecuteHead when the panel script is started; this class does not set
        /// it back to false.
        /// </summary>
        public bool IsItemEffectShowing { get; set; }
    }
} //end namespace
