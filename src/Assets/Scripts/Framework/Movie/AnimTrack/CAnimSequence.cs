/*
 * Keeps an ordered list of CAnimNode and forwards the per-frame update, after-update and paint
 * calls to every node while the sequence is enabled. Serialising writes each node as an "animNode"
 * element tagged with the node's unique name. Loading rebuilds nodes through
 * CAnimNode.CreateAnimNodeByName and skips names the factory does not know. The picking helpers
 * select node indices by time window or by nearest boundary. PickAlgo is an overridable filter for
 * picking, and CCompareAnimNode orders nodes by start time for SortByTime.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

namespace ZaldaDor.Framework.Movie
{
    public class CCompareAnimNode : IComparer<CAnimNode>
    {
        public CCompareAnimNode()
        {
        }

        /// <summary>
        /// Orders nodes by start time alone, so two nodes with the same start compare as equal.
        /// </summary>
        public int Compare(CAnimNode lhs, CAnimNode rhs)
        {
            float fStartLhs = 0.0f;
            float fEndLhs = 0.0f;
            float fStartRhs = 0.0f;
            float fEndRhs = 0.0f;

            lhs.GetTimeRange(ref fStartLhs, ref fEndLhs);
            rhs.GetTimeRange(ref fStartRhs, ref fEndRhs);

            return fStartLhs.CompareTo(fStartRhs);
        }
    }

    public class PickAlgo
    {
        public PickAlgo()
        {
        }

        /// <summary>
        /// The base filter accepts every node; subclasses override it to narrow what
        /// PickNearestNode may return.
        /// </summary>
        public virtual bool Fit(CAnimNode node)
        {
            return true;
        }
    }

    public class CAnimSequence
    {
        public CAnimSequence()
        {
            m_bEnable = true;
            m_listNodes = new List<CAnimNode>();
        }

        public bool IsEnable()
        {
            return m_bEnable;
        }

        public void SetEnable(bool bEnable)
        {
            m_bEnable = bEnable;
        }

        public void OnAfterUpdate()
        {
            if (!IsEnable())
            {
                return;
            }

            for (int i = 0; i < m_listNodes.Count; ++i)
            {
                m_listNodes[i].OnAfterUpdate();
            }
        }

        public void OnUpdate(stAnimParam param)
        {
            if (!IsEnable())
            {
                return;
            }

            for (int i = 0; i < m_listNodes.Count; ++i)
            {
                m_listNodes[i].OnUpdate(param);
            }
        }

        public void OnPaint()
        {
            if (!IsEnable())
            {
                return;
            }

            for (int i = 0; i < m_listNodes.Count; ++i)
            {
                CAnimNode animNode = m_listNodes[i];
                // Tests each node against its own stored time (Tell), not against a time passed
                // in.
                if (animNode.IsValide())
                {
                    animNode.OnPaint();
                }
            }
        }

        public void SerialToXml(XmlDocument document, ref XmlElement element)
        {
            for (int i = 0; i < GetNodeCount(); ++i)
            {
                CAnimNode node = GetNode(i);
                XmlElement eleNode = document.CreateElement("animNode");
                element.AppendChild(eleNode);
                eleNode.SetAttribute("uniqueName", node.GetUniqueName());
                node.SerialToXml(document, ref eleNode);
            }
        }

        public void DeserialFromXml(XmlElement element)
        {
            for (int i = 0; i < element.ChildNodes.Count; ++i)
            {
                XmlElement eleNode = element.ChildNodes.Item(i) as XmlElement;
                string uniqueName = eleNode.GetAttribute("uniqueName");

                // AddNode runs before DeserialFromXml, so Owner is already set while the node
                // reads its XML.
                CAnimNode node = CAnimNode.CreateAnimNodeByName(uniqueName);
                if (node != null)
                {
                    AddNode(node);
                    node.DeserialFromXml(eleNode);
                }
            }
        }

        // 排序接口
        public void SortByTime()
        {
            // List.Sort is not stable, so nodes with equal start times may change their relative
            // order.
            m_listNodes.Sort(new CCompareAnimNode());
        }

        // 名字
        public string Name
        {
            get;
            set;
        }

        // 动作数量
        public int GetNodeCount()
        {
            return m_listNodes.Count;
        }

        // 返回某时间段内的节点索引
        public List<int> PickNodesByTimeRange(float fTimeStart, float fEnd)
        {
            // Picks nodes whose nearer boundary lies within half the range width of the range
            // midpoint. For range [2,6] the midpoint is 4 and the half-width 2. Node [5,9] has
            // offset min(1,5)=1, so it is picked. Node [0,10] has offset min(4,6)=4, so it is not
            // picked even though it covers the range.
            List<int>   listNodes = new List<int>();
            float       fTimeMid = 0.5f * (fTimeStart + fEnd);
            float       fTimeRange = 0.5f * Mathf.Abs(fEnd - fTimeStart);

            for (int i = 0; i < GetNodeCount(); ++i)
            {
                CAnimNode animNode = GetNode(i);
                float fOffset = animNode.CalculateTimeOffset(fTimeMid);
                if (fTimeRange >= fOffset)
                {
                    listNodes.Add(i);
                }
            }

            return listNodes;
        }

        // pickPtr后返回距离fTime最近并且能接受pickPtr条件的节点
        public int PickNearestNode(float fTime, PickAlgo pickPtr)
        {
            // Only nodes whose window contains fTime are candidates. The starting value 100 means
            // a node whose nearer boundary is 100 or more away is never picked. If no node
            // qualifies, -1 is returned. Because the comparison is strict, a tie keeps the earlier
            // index.
            float   fTimeMin = 100.0f;
            int     nFitNode = -1;

            for (int i = 0; i < GetNodeCount(); ++i)
            {
                CAnimNode node = GetNode(i);

                if (pickPtr != null && !pickPtr.Fit(node))
                    continue;

                if (node.IsValide(fTime))
                {
                    float fOffset = node.CalculateTimeOffset(fTime);

                    if (fTimeMin > fOffset)
                    {
                        fTimeMin = fOffset;
                        nFitNode = i;
                    }
                }
            }

            return nFitNode;
        }

        public int PickNearestNode(float fTime)
        {
            return PickNearestNode(fTime, null);
        }

        /// <summary>
        /// Compares by reference and returns the first match, or -1.
        /// </summary>
        public int GetNodeIndex(CAnimNode animNode)
        {
            for (int i = 0; i < m_listNodes.Count; ++i)
            {
                if (animNode == m_listNodes[i])
                {
                    return i;
                }
            }

            return -1;
        }
        /// <summary>
        /// An out-of-range index returns null instead of throwing.
        /// </summary>
        public CAnimNode GetNode(int nIndex)
        {
            if (0 > nIndex || GetNodeCount() <= nIndex)
            {
                return null;
            }

            return m_listNodes[nIndex];
        }

        // 增加动作
        public void AddNode(CAnimNode node)
        {
            // Duplicates are not checked, so the same node can be added twice.
            node.Owner = this;
            m_listNodes.Add(node);
        }

        // 删除动作
        public bool DeleNode(int nIndex)
        {
            if (0 > nIndex || GetNodeCount() <= nIndex)
            {
                return false;
            }

            // The removed node keeps its Owner reference.
            m_listNodes.RemoveAt(nIndex);

            return true;
        }

        // 清除动作集
        public void DelAllNodes()
        {
            m_listNodes.Clear();
        }

        List<CAnimNode> m_listNodes;

        bool m_bEnable;
    }
}
