// Plain stand-in for the Yunva chat service's channels (the world channel's lines), served on the web
// port to the clients' Yunva replacement (stubs/Yunva): /yunva/channel?user=U&channel=C puts user U in channel C
// (in none without C) and drops the lines kept for it; /yunva/send?user=U&channel=C&line=L keeps L for every
// other user in C who asked for its lines in the last minute; /yunva/lines?user=U gives the lines kept for U,
// one a row, each escaped, and waits up to 10 s for one when there is none.
namespace ZaldaDor.GameServer
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Threading;

    public static class CYunvaChannels
    {
        class CYunvaUser
        {
            public string m_Channel = string.Empty;
            public List<string> m_Lines = new List<string>();
            public DateTime m_Asked = DateTime.Now;
        }

        static readonly Dictionary<string, CYunvaUser> s_Users = new Dictionary<string, CYunvaUser>();

        // what: channel, send or lines; the answer, or null for no such request
        public static string Serve(string what, NameValueCollection query)
        {
            string user = query["user"] ?? string.Empty;
            string channel = query["channel"] ?? string.Empty;
            lock (s_Users)
            {
                CYunvaUser me;
                if (!s_Users.TryGetValue(user, out me))
                {
                    s_Users[user] = me = new CYunvaUser();
                }
                if ("channel" == what)
                {
                    if (channel != me.m_Channel)
                    {
                        CGameServer.Log("yunva " + user + ": channel '" + me.m_Channel + "' -> '" + channel + "'");
                    }
                    me.m_Channel = channel;
                    me.m_Lines.Clear();
                    return "ok";
                }
                if ("send" == what)
                {
                    List<string> to = new List<string>();
                    foreach (KeyValuePair<string, CYunvaUser> other in s_Users)
                    {
                        if (user != other.Key && channel == other.Value.m_Channel && DateTime.Now - other.Value.m_Asked < TimeSpan.FromMinutes(1))
                        {
                            other.Value.m_Lines.Add(query["line"] ?? string.Empty);
                            to.Add(other.Key);
                        }
                    }
                    Monitor.PulseAll(s_Users);
                    CGameServer.Log("yunva " + user + " in '" + channel + "': a line to " + (0 == to.Count ? "nobody" : string.Join(", ", to)));
                    return "ok";
                }
                if ("lines" == what)
                {
                    me.m_Asked = DateTime.Now;
                    if (0 == me.m_Lines.Count)
                    {
                        Monitor.Wait(s_Users, 10000);
                    }
                    string lines = string.Join("\n", me.m_Lines.ConvertAll(Uri.EscapeDataString));
                    me.m_Lines.Clear();
                    return lines;
                }
            }
            return null;
        }
    }
}
