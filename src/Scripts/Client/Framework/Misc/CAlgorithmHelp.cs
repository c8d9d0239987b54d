/*
 * Static helpers. They remove matching elements from a LinkedList or List and report whether any
 * went, add to a BetterList only when the value is absent, and test that a string is printable
 * ASCII.
 */
using System;
using System.Collections.Generic;

namespace ZaldaDor.Framework.Misc
{
    // 容器与字符串的算法辅助
    public static class CAlgorithmHelp
    {
        // 删除满足条件的元素, 有删除返回true
        public static bool RemoveSpecial<T>(LinkedList<T> list, Predicate<T> match)
        {
            bool bRemoved = false;
            // A null list returns false without calling match.
            LinkedListNode<T> node = (null != list) ? list.First : null;
            while (null != node)
            {
                // Next is saved before the removal, because a removed node no longer links to the
                // rest of the list.
                LinkedListNode<T> next = node.Next;
                if (match(node.Value))
                {
                    list.Remove(node);
                    bRemoved = true;
                }
                node = next;
            }
            return bRemoved;
        }

        public static bool RemoveSpecial<T>(List<T> list, Predicate<T> match)
        {
            // A null list, or one with no matches, returns false.
            return null != list && 0 < list.RemoveAll(match);
        }

        // 不重复地加入
        public static bool InsertSpecial<T>(BetterList<T> list, T val)
        {
            // A linear scan with default equality, so the cost grows with the list size.
            for (int i = 0; i < list.size; ++i)
            {
                if (EqualityComparer<T>.Default.Equals(list[i], val))
                {
                    return false;
                }
            }
            list.Add(val);
            return true;
        }

        // 是否只含半角字符(路径中没有中文等)
        public static bool IfStringOnlyAlpha(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }
            for (int i = 0; i < str.Length; ++i)
            {
                // Only codes 0x20 to 0x7e pass. For example, "a b" passes, while a tab, a newline
                // or any CJK character fails.
                if (0x20 > str[i] || 0x7e < str[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
