// Replacement for the Yunva chat SDK (com.yunva.sdk.core.YvChatManager, which CYunvaSDK reaches through
// AndroidJavaClass), for its text lines only: Login keeps the user, LoginChannel / LogoutChannel put it in a
// channel or in none, and SendMessage(text, channel, expand) hands the line to the Yunva channels of the
// game-server stand-in (on the web host the client is pointed at, its webServerGet), true once they took it.
// It asks them for the lines of the other users of the channel and hands each to the game as Yunva does: a
// SendMessage of OnChannelChatListen to the YunvaApi object, at the next frame, in the layout that
// CYunvaSDK.ChatContent reads.
// Voice and pictures need the device's microphone and Yunva's own servers: those calls are logged and do nothing.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;
using ZaldaDor.Framework.Plugin;
using ZaldaDor.Net;

namespace com.yunva.sdk.core
{
    public static class YvChatManager
    {
        static readonly HttpClient s_http = new HttpClient();
        static string s_url, s_user;
        static bool s_listening;

        public static object Call(string methodName, object[] args)
        {
            switch (methodName)
            {
                case "Init":
                    return null;
                case "Login":
                    s_url = new Uri(CNetServerConfig.GetInstance().GetConfigString("webServerGet", string.Empty)).GetLeftPart(UriPartial.Authority) + "/yunva/";
                    s_user = (string)args[0];
                    Ask("channel", string.Empty);
                    if (!s_listening)
                    {
                        s_listening = true;
                        Listen();
                    }
                    return null;
                case "LoginChannel":
                    return Ask("channel", "&channel=" + Uri.EscapeDataString((string)args[0]));
                case "LogoutChannel":
                    return Ask("channel", string.Empty);
                case "SendMessage":
                    // isHistory|receiver|type|time|sender|ext|length of the sender's info|sender's info|text
                    string expand = (string)args[2];
                    string line = "false|" + args[1] + "|" + CYunvaSDK.CHAT_MSG_TEXT + "|" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "|" + s_user
                        + "||" + expand.Length + "|" + expand + "|" + args[0];
                    return null != s_user && null != Ask("send", "&channel=" + Uri.EscapeDataString((string)args[1]) + "&line=" + Uri.EscapeDataString(line));
                default:
                    Debug.Log("device: Yunva " + methodName + "(" + string.Join(", ", args) + "): no voice service here");
                    return null;
            }
        }

        // a request to the channels: their answer, or null when they could not be reached
        static string Ask(string what, string query)
        {
            try
            {
                return s_http.GetStringAsync(s_url + what + "?user=" + Uri.EscapeDataString(s_user) + query).Result;
            }
            catch (Exception e)
            {
                Debug.Log("device: Yunva " + what + ": " + e.GetBaseException().Message);
                return null;
            }
        }

        // Asks for the lines of the others (one a row, each escaped; the channels hold the request until one
        // comes) and hands them on at the next frame, which asks again: the asking ends with the frames.
        static void Listen()
        {
            string url = s_url + "lines?user=" + Uri.EscapeDataString(s_user);
            Task.Run(async () =>
            {
                string text = string.Empty;
                try
                {
                    text = await s_http.GetStringAsync(url);
                }
                catch (Exception)
                {
                    await Task.Delay(1000);
                }
                UnityPlayer.Post(() =>
                {
                    foreach (string line in text.Split('\n', StringSplitOptions.RemoveEmptyEntries))
                    {
                        GameObject.Find(CYunvaSDK.OBJECT_TAG)?.SendMessage("OnChannelChatListen", Uri.UnescapeDataString(line), SendMessageOptions.DontRequireReceiver);
                    }
                    Listen();
                });
            });
        }
    }
}
