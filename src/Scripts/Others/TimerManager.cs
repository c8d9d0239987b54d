/*
 * Defines a plain record for one scheduled callback; its constructor starts with ID -1, zero span
 * and elapsed time, RunTimes 1, no callback and IsValid true.
 */
using System;
using UnityEngine;
using ZaldaDor.Framework;

namespace ZaldaDor.Logic
{
    /// <summary>
    ///   时间管理器，可以在安排时间后执行规定的代码
    /// </summary>
    public class CTimerData
    {
        public int ID;
        public float TimeSpan;
        public float TimeElapsed;
        public int RunTimes;
        public TimerCallbackProc TimerProc;
        public bool IsValid;

        public CTimerData()
        {
            ID = -1;
            TimeSpan = 0f;
            TimeElapsed = 0f;
            RunTimes = 1;
            TimerProc = null;
            IsValid = true;
        }
    }
}
