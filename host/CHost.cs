// The start of ZaldaDor: a small console program doing the Unity player's part. It sets the engine
// stand-in going, builds the "start" scene, runs frames, builds each scene the code loads (CSceneTable),
// prints the log, and delivers typed lines to named GameObjects as NGUI delivers a touch (or typed text,
// "OBJECT OnInput TEXT", to an input field). `--frames N` stops after N frames; `--data DIR` is the
// player's persistent data folder (the account file, downloads, the log file).
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace ZaldaDor.Host
{
    /// <summary>
    /// Runs the program's frames. Lines typed on the reader thread are queued and delivered on the
    /// main thread just before each frame. After each frame, any newly visible message box, hint or
    /// gift text is logged.
    /// </summary>
    public class CHost
    {
        /// <summary>
        /// Game time in seconds that each frame advances. Main also sleeps this long between
        /// frames, cast to whole milliseconds (33 ms), so the pace is roughly thirty frames a
        /// second of wall time.
        /// </summary>
        public const float FRAME_TIME = 1.0f / 30.0f;

        /// <summary>
        /// The reader thread writes to this queue and the main thread drains it in RunFrames, so it
        /// needs to be a concurrent queue.
        /// </summary>
        private ConcurrentQueue<string> m_InputLines = new ConcurrentQueue<string>();
        /// <summary>
        /// Counts only frames run through RunFrames; the zero-length frame in Start is not counted,
        /// so the --frames limit excludes it.
        /// </summary>
        private int m_nFrame = 0;
        /// <summary>
        /// These hold the last message box, hint (with its text) and gift component already logged,
        /// so each is printed once rather than on every frame.
        /// </summary>
        private UnityEngine.Object m_ShownMsgBox = null;
        private UnityEngine.Object m_ShownHint = null;
        private string m_ShownHintText = null;
        private UnityEngine.Object m_ShownGift = null;

        public CHost()
        {
            // Both hooks are set in the constructor, so they are in place before Start calls
            // Application.LoadLevel.
            UnityPlayer.OnLoadLevel = CSceneTable.Build;
            UnityPlayer.OnLoadPrefab = CSceneTable.BuildPrefab;
        }

        // 从 start 场景开始
        public void Start()
        {
            Application.LoadLevel("start");
            // Runs a first frame with no elapsed time, after the start scene is requested and
            // before any typed line is delivered.
            UnityPlayer.Frame(0.0f);
        }

        public int GetFrameCount()
        {
            return m_nFrame;
        }

        public void RunFrames(int nCount)
        {
            for (int i = 0; i < nCount; ++i)
            {
                string line;
                // Every line that arrived since the last frame is delivered, in typed order,
                // before the frame advances, so a click lands before the scripts' next Update.
                while (m_InputLines.TryDequeue(out line))
                {
                    Deliver(line);
                }
                UnityPlayer.Frame(FRAME_TIME);
                ++m_nFrame;
                // Logging happens after the frame, so text the frame's scripts set is already in
                // place.
                PrintScreen();
            }
        }

        // 没有画面: 新出现的消息框与提示条, 把它们的文字打印出来
        private void PrintScreen()
        {
            GameObject box = GameObject.Find("WndMsgBox");
            uiMessageBox msgBox = null != box ? box.GetComponent<uiMessageBox>() : null;
            // The box is compared by instance: a new box prints once, but a box that stays open
            // and changes its text is not printed again.
            if (null != msgBox && msgBox != m_ShownMsgBox)
            {
                m_ShownMsgBox = msgBox;
                Debug.Log("screen: message box [" + msgBox.m_LabelTitle.text + "] " + msgBox.m_LabelText.text + " (BtnMsgOK OnClick / BtnMsgCancel OnClick)");
            }
            GameObject hint = GameObject.Find("WndMsgHint");
            uiMessageHint msgHint = null != hint ? hint.GetComponent<uiMessageHint>() : null;
            // Unlike the box, the hint prints again when its text changes on the same object. An
            // empty text never prints and leaves the remembered text unchanged.
            if (null != msgHint && (msgHint != m_ShownHint || msgHint.m_labelText.text != m_ShownHintText) && !string.IsNullOrEmpty(msgHint.m_labelText.text))
            {
                m_ShownHint = msgHint;
                m_ShownHintText = msgHint.m_labelText.text;
                Debug.Log("screen: hint " + msgHint.m_labelText.text);
            }
            GameObject giftFx = GameObject.Find("Charm props");
            uiGiftCheck gift = null != giftFx ? giftFx.GetComponent<uiGiftCheck>() : null;
            if (null != gift && gift != m_ShownGift)
            {
                m_ShownGift = gift;
                Debug.Log("screen: gift " + gift.m_ShowLabel.text);
            }
            CSceneTable.PrintChat();
            CHostDance.Print();
        }

        public void PushLine(string line)
        {
            m_InputLines.Enqueue(line);
        }

        // 一行: "对象名 方法 [参数]"，如 NGUI 把点击送到按钮的处理函数
        public bool Deliver(string line)
        {
            // After Trim, any line that passes this check is non-empty, so parts[0] always exists
            // below. Lines starting with # act as comments and are skipped.
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return false;
            }
            // The split stops at three parts, so the argument keeps its spaces: "InputAccount
            // OnInput my name" gives parts[2] = "my name".
            string[] parts = line.Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if ("Touch" == parts[0])
            {
                Debug.Log("host: " + line);
                // Touch is split again without the limit, because it takes up to three separate
                // numbers.
                return CHostDance.Touch(line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            }
            GameObject target = GameObject.Find(parts[0]);
            if (null == target || parts.Length < 2)
            {
                Debug.LogWarning("host: no GameObject '" + parts[0] + "' or no method in: " + line);
                return false;
            }
            UIButton button = target.GetComponent<UIButton>();
            Collider collider = target.GetComponent<Collider>();
            // A refused line returns false and nothing is sent. RunFrames ignores the result, so
            // only the log shows the refusal.
            if ((null != button && !button.isEnabled) || (null != collider && !collider.enabled))
            {
                // NGUI 不把点击给关掉的按钮 (碰撞体关掉了)
                Debug.Log("host: " + parts[0] + " is disabled: NGUI gives it no touch");
                return false;
            }
            Debug.Log("host: " + line);
            UIInput input = target.GetComponent<UIInput>();
            // A line naming OnInput on an object without a UIInput falls through to SendMessage,
            // like any other method.
            if ("OnInput" == parts[1] && null != input)
            {
                // NGUI 的 UICamera 把键入的文字交给选中的输入框
                input.text = parts.Length > 2 ? parts[2] : string.Empty;
            }
            else if (parts.Length > 2)
            {
                object arg;
                try
                {
                    arg = TypedArg(target, parts[1], parts[2]);
                }
                catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException)
                {
                    Debug.LogWarning("host: argument '" + parts[2] + "' does not fit " + parts[1] + ": " + e.Message);
                    return false;
                }
                // RequireReceiver makes the engine report a method name that no component on the
                // target has.
                target.SendMessage(parts[1], arg, SendMessageOptions.RequireReceiver);
            }
            else
            {
                target.SendMessage(parts[1], SendMessageOptions.RequireReceiver);
            }
            return true;
        }

        // 键入的参数按接收的方法所要的类型给出 (如 OnOpenPrivateChatPage 的 long 用户 ID), 否则是字符串
        private static object TypedArg(GameObject target, string methodName, string text)
        {
            // Components are searched in order, and the first method with that name and exactly
            // one primitive parameter decides the type. Decimal, enum and string parameters are
            // not primitive, so those receivers get the raw text.
            foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>())
            {
                foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (m.Name == methodName && 1 == ps.Length && ps[0].ParameterType.IsPrimitive)
                    {
                        // Invariant culture keeps "1.5" a valid float whatever the machine's
                        // locale. "abc" for a long throws FormatException and a too-large number
                        // throws OverflowException; Deliver catches both.
                        return Convert.ChangeType(text, ps[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
            }
            return text;
        }

        public static int Main(string[] args)
        {
            // -1 means no limit: frames run until the process is stopped.
            int nFrameLimit = -1;
            for (int i = 0; i < args.Length; ++i)
            {
                // A flag given as the last argument, with no value after it, is ignored. A
                // non-numeric frame count makes int.Parse throw, which ends the program.
                if (args[i] == "--frames" && i + 1 < args.Length)
                {
                    nFrameLimit = int.Parse(args[++i]);
                }
                else if (args[i] == "--data" && i + 1 < args.Length)
                {
                    UnityPlayer.PersistentDataPath = args[++i];
                }
            }
            CHost host = new CHost();
            Thread reader = new Thread(() =>
            {
                string line;
                while (null != (line = Console.ReadLine()))
                {
                    host.PushLine(line);
                }
            });
            // A background thread does not keep the process alive, so Main can return while
            // ReadLine is still blocked.
            reader.IsBackground = true;
            reader.Start();

            host.Start();
            // With --frames 0 only Start's frame runs; with --frames 5 the loop runs five frames
            // and then returns 0.
            while (nFrameLimit < 0 || host.GetFrameCount() < nFrameLimit)
            {
                host.RunFrames(1);
                Thread.Sleep((int)(FRAME_TIME * 1000));
            }
            return 0;
        }
    }
}
