// Plain stand-in for ZaldaDor's web servers: over HTTP on 127.0.0.1 it serves what the boot and the
// lobby read (URL proxy, app version, announcement, server list and state, activity pictures), the
// resource server (the files under files/res at version 1, or at the version --res-version PATH=VER gives;
// {ver}/version.db lists the files at version ver, up to the newest; a file is at {ver}/PATH)
// and the photos (GET {name}.jpg, POST multipart field "file"; kept in memory and in --data DIR/photos);
// under /yunva/ the channels of the Yunva chat (CYunvaChannels), which log for themselves.
namespace ZaldaDor.GameServer
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using Microsoft.Data.Sqlite;

    public static class CWebServer
    {
        public static string s_Notice = "Welcome to ZaldaDor! This is the local stand-in server.";
        public static string s_AppVersion = "0.0.0";     // the app's version (--app-version): 0.0.0 is never newer than the client's
        static readonly string s_Files = Path.Combine(AppContext.BaseDirectory, "files");
        static readonly ConcurrentDictionary<string, byte[]> s_Photos = new ConcurrentDictionary<string, byte[]>();
        static string s_PhotoDir;
        static readonly Dictionary<string, int> s_ResVersions = new Dictionary<string, int>();
        static readonly Dictionary<int, byte[]> s_VersionDBs = new Dictionary<int, byte[]>();
        public static int s_DBVersion = 1;     // the newest version of the resource server

        // --res-version PATH=VER: a resource at a newer version (as if changed VER - 1 times)
        public static void SetResVersion(string arg)
        {
            string[] kv = arg.Split('=');
            s_ResVersions[kv[0].ToLowerInvariant()] = int.Parse(kv[1]);
            s_DBVersion = Math.Max(s_DBVersion, int.Parse(kv[1]));
        }

        static int ResVersion(string path)
        {
            int ver;
            return s_ResVersions.TryGetValue(path, out ver) ? ver : 1;
        }

        public static void Start(int port)
        {
            for (int ver = 1; ver <= s_DBVersion; ++ver)
            {
                s_VersionDBs[ver] = BuildVersionDB(Path.Combine(s_Files, "res"), ver);
            }
            if (null != CGameServer.s_DataDir)
            {
                s_PhotoDir = Path.Combine(CGameServer.s_DataDir, "photos");
                Directory.CreateDirectory(s_PhotoDir);
                foreach (string f in Directory.GetFiles(s_PhotoDir))
                {
                    s_Photos[Path.GetFileName(f)] = File.ReadAllBytes(f);
                }
            }
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext c = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Serve(c));
                }
            }) { IsBackground = true }.Start();
        }

        // The version database CVersionDB merges for version ver: the files under dir that are at version ver.
        static byte[] BuildVersionDB(string dir, int ver)
        {
            string tmp = Path.Combine(Path.GetTempPath(), "gameserver-" + Environment.ProcessId + ".db");
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + tmp + ";Pooling=False"))
            {
                conn.Open();
                SqliteCommand cmd = conn.CreateCommand();
                cmd.CommandText = "CREATE TABLE resinfo (filepath TEXT PRIMARY KEY, localversion INTEGER NOT NULL DEFAULT 0, remoteversion INTEGER NOT NULL DEFAULT 0, filesize INTEGER NOT NULL DEFAULT 0); PRAGMA user_version = " + ver;
                cmd.ExecuteNonQuery();
                foreach (string f in Directory.Exists(dir) ? Directory.GetFiles(dir, "*", SearchOption.AllDirectories) : new string[0])
                {
                    string path = Path.GetRelativePath(dir, f).Replace('\\', '/').ToLowerInvariant();
                    if (ver != ResVersion(path))
                    {
                        continue;
                    }
                    cmd.CommandText = "INSERT INTO resinfo (filepath, remoteversion, filesize) VALUES ($p, $v, $s)";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("$p", path);
                    cmd.Parameters.AddWithValue("$v", ver);
                    cmd.Parameters.AddWithValue("$s", new FileInfo(f).Length);
                    cmd.ExecuteNonQuery();
                }
            }
            byte[] data = File.ReadAllBytes(tmp);
            File.Delete(tmp);
            return data;
        }

        static string NoticeName()
        {
            return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(s_Notice))).Substring(0, 8).ToLowerInvariant() + ".txt";
        }

        // A file under dir, or null (names may not leave dir).
        static byte[] FileUnder(string dir, string rel)
        {
            string full = Path.GetFullPath(Path.Combine(dir, rel));
            return full.StartsWith(Path.GetFullPath(dir) + Path.DirectorySeparatorChar) && File.Exists(full) ? File.ReadAllBytes(full) : null;
        }

        static void Serve(HttpListenerContext c)
        {
            string path = Uri.UnescapeDataString(c.Request.Url.AbsolutePath).ToLowerInvariant();
            bool yunva = path.StartsWith("/yunva/");
            string host = "127.0.0.1:" + CGameServer.s_HttpPort;
            string text = null;
            byte[] body = null;
            Match m;
            if ("/proxy" == path)
            {
                // logicServerIP, logicServerPort, photo host, log/resource host, sdk URL, logicServerID, serverEnviroment
                text = "127.0.0.1," + CGameServer.s_Port + "," + host + "," + host + ",http://" + host + "/sdk/,1,debug";
            }
            else if ("/appversion" == path)
            {
                text = s_AppVersion;
            }
            else if ("/serverlist.txt" == path)
            {
                text = "id;name;label;ip:port;web;env\n1;Local;1;127.0.0.1:" + CGameServer.s_Port + ";" + host + ";debug\n";
            }
            else if ("/serverstate.txt" == path)
            {
                text = "id;state\n1;3\n";
            }
            else if ("/s/notice/notice_local.html" == path)
            {
                text = string.IsNullOrEmpty(s_Notice) ? string.Empty : NoticeName();
            }
            else if (!string.IsNullOrEmpty(s_Notice) && "/notice/" + NoticeName() == path)
            {
                text = s_Notice;
            }
            else if ("/s/activity/activity_local.html" == path)
            {
                string[] pics = Directory.GetFiles(Path.Combine(s_Files, "activity"));
                text = string.Join(",", Array.ConvertAll(pics, Path.GetFileName));
            }
            else if (path.StartsWith("/activity/"))
            {
                body = FileUnder(Path.Combine(s_Files, "activity"), path.Substring("/activity/".Length));
            }
            else if ((m = Regex.Match(path, "^/res/(\\d+)/(.+)$")).Success)
            {
                int ver;
                int.TryParse(m.Groups[1].Value, out ver);
                if ("version.db" == m.Groups[2].Value)
                {
                    s_VersionDBs.TryGetValue(ver, out body);
                }
                else if (ver == ResVersion(m.Groups[2].Value))
                {
                    body = FileUnder(Path.Combine(s_Files, "res"), m.Groups[2].Value);
                }
            }
            else if ("/photo/upload" == path && "POST" == c.Request.HttpMethod)
            {
                text = SavePhoto(c.Request) ? "ok" : null;
            }
            else if (path.StartsWith("/photo/"))
            {
                string name = path.Substring("/photo/".Length);
                // the small copy (_s) is the photo itself
                if (!s_Photos.TryGetValue(name, out body))
                {
                    s_Photos.TryGetValue(name.Replace("_s.jpg", ".jpg"), out body);
                }
            }
            else if (yunva)
            {
                text = CYunvaChannels.Serve(path.Substring("/yunva/".Length), c.Request.QueryString);
            }
            if (null != text)
            {
                body = Encoding.UTF8.GetBytes(text);
            }
            if (!yunva)
            {
                Console.WriteLine("[web] " + c.Request.HttpMethod + " " + path + (null == body ? " 404" : string.Empty));
            }
            c.Response.StatusCode = null == body ? 404 : 200;
            if (null != body)
            {
                c.Response.ContentLength64 = body.Length;
                c.Response.OutputStream.Write(body, 0, body.Length);
            }
            c.Response.Close();
        }

        // multipart/form-data: the part named "file", kept under its file name.
        static bool SavePhoto(HttpListenerRequest req)
        {
            Match b = Regex.Match(req.ContentType ?? string.Empty, "boundary=\"?([^\";]+)");
            MemoryStream ms = new MemoryStream();
            req.InputStream.CopyTo(ms);
            string all = Encoding.Latin1.GetString(ms.ToArray());
            foreach (string part in all.Split("--" + b.Groups[1].Value))
            {
                int h = part.IndexOf("\r\n\r\n");
                Match f = Regex.Match(h < 0 ? string.Empty : part.Substring(0, h), "name=\"?file\"?;.*filename=\"?([^\";\r\n]+)");
                string name = f.Success ? Path.GetFileName(f.Groups[1].Value).ToLowerInvariant() : null;
                if (b.Success && !string.IsNullOrEmpty(name) && part.EndsWith("\r\n"))
                {
                    byte[] data = Encoding.Latin1.GetBytes(part.Substring(h + 4, part.Length - h - 6));
                    s_Photos[name] = data;
                    if (null != s_PhotoDir)
                    {
                        File.WriteAllBytes(Path.Combine(s_PhotoDir, name), data);
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
