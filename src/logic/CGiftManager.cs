/*
 * Defines GiftInfoNode, one gift entry holding a position number, a list of integer pairs and a
 * state that starts as enumVipGiftState.CantGet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Logic
{
    public class GiftInfoNode
    {
        public int Index;
        public List<KeyValuePair<int, int>> GiftSet;
        public enumVipGiftState State;
		
		public GiftInfoNode()
        {
            Index = 0;
            GiftSet = new List<KeyValuePair<int, int>>();
            State = enumVipGiftState.CantGet;
        }
    }
}
