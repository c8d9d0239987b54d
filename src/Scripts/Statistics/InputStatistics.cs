/*
 * Counts user input actions by operation, product and request source, and sends the counts to the
 * server about once a minute. Increase creates or bumps a counter; Report must be fed elapsed
 * time, and once 60 seconds have built up it calls UploadInputInfo, which sends one message per
 * counter with new activity and resets that counter's pending times.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ZaldaDor.Logic
{
    // note: increase data according to SIT enum
    public static class CInputStatistics
    {
        internal class COperationData
        {
            /// <summary>
            /// SIT.Count serves as the no-operation value that Increase ignores.
            /// </summary>
            public COperationData()
                : this(SIT.Count, 0, 0, 0)
            {
            }

            public COperationData(SIT _id, int _times, int _productID, int _requestFrom)
            {
                operationID = _id;
                times = _times;
                totalTimes = 0;
                productID = _productID;
                requestFrom = _requestFrom;
            }

            public SIT operationID { get; set; }
            public int times { get; set; }
            public int totalTimes { get; set; }
            public int productID { get; set; }
            public int requestFrom { get; set; }

            /// <summary>
            /// Joins the fields with commas and drops the trailing one, e.g. ending
            /// "times:2,productID:7,requestFrom:0"; totalTimes is left out.
            /// </summary>
            public override string ToString()
            {
                string msgInfo = string.Empty;
                msgInfo += "operationID:" + (int)operationID + ",";
                msgInfo += "times:" + times + ",";
                msgInfo += "productID:" + productID + ",";
                msgInfo += "requestFrom:" + requestFrom + ",";
                return msgInfo.Substring(0, msgInfo.Length - 1);
            }
        }

        private static List<COperationData> s_DataContainer = new List<COperationData>();
        // upload interval {seconds}
        private static float s_ReportFrequency = 60.0f;
        private static float s_TimesSinceLastReported = 0.0f;

        public static void Increase(SIT operationID)
        {
            Increase(operationID, 0);
        }

        public static void Increase(SIT operationID, int productID)
        {
            Increase(operationID, productID, 0);
        }

        public static void Increase(SIT operationID, int productID, int requestFrom)
        {
            if (operationID == SIT.Count)
            {
                return;
            }

            // One counter per operation, product and request source; a new combination starts at
            // 1.
            COperationData curData = s_DataContainer.Find(delegate(COperationData item)
            {
                return item.operationID == operationID
                    && item.productID == productID
                    && item.requestFrom == requestFrom;
            });

            if (null != curData)
            {
                ++curData.times;
            }
            else
            {
                curData = new COperationData(operationID, 1, productID, requestFrom);
                s_DataContainer.Add(curData);
            }
        }

        public static void Report(float timeSinceLastUpdate)
        {
            s_TimesSinceLastReported += timeSinceLastUpdate;
            
            if (s_TimesSinceLastReported >= s_ReportFrequency)
            {
                // Resets to zero rather than subtracting, so time past 60 seconds is not carried
                // over.
                s_TimesSinceLastReported = 0.0f;
                UploadInputInfo();
            }
        }

        public static void UploadInputInfo()
        {
            for (int i = 0, iMax = s_DataContainer.Count; i < iMax; ++i)
            {
                COperationData curData = s_DataContainer[i];
                // Counters with no new activity send nothing and stay in the list.
                if(null == curData || 0 == curData.times)
                {
                    continue;
                }

                curData.totalTimes += curData.times;

                CDataArray msg = new CDataArray();

                // Layout: opcode, operation ID, times, then productID for RequestRecharge,
                // ConfirmRecharge and Exchange, then requestFrom for the two recharge kinds. Two
                // Exchange calls for product 7 send opcode, Exchange, 2, 7.
                msg.Push((int)SPlayer.SPlayer_Client_InputAction);

                msg.Push((int)curData.operationID);
                msg.Push(curData.times);

                if (curData.operationID == SIT.RequestRecharge
                    || curData.operationID == SIT.ConfirmRecharge
                    || curData.operationID == SIT.Exchange)
                {
                    msg.Push(curData.productID);
                }

                if (curData.operationID == SIT.RequestRecharge
                    || curData.operationID == SIT.ConfirmRecharge)
                {
                    msg.Push(curData.requestFrom);
                }

                msg.Flush();

                // Pending count returns to zero after sending, while totalTimes keeps the running
                // sum.
                curData.times = 0;
            }
        }
    }
}
