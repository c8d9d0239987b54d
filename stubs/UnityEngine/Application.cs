// Stand-in for UnityEngine's Application, Time, Screen, Debug, SystemInfo, Input and Random.
// LoadLevel hands the scene name to UnityPlayer, which loads it at the end of the frame; time advances by
// the frame times the host gives UnityPlayer.Frame; the log goes to UnityPlayer.LogSink.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static readonly List<string> s_levels = new List<string>();
        public static string loadedLevelName { get; private set; } = "";
        // Scenes have no build list here: a scene's index is the order in which it was first loaded.
        public static int loadedLevel { get; private set; } = -1;
        public static int targetFrameRate = -1;

        internal static void SetLoaded(string level)
        {
            if (level == null) { s_levels.Clear(); loadedLevelName = ""; loadedLevel = -1; return; }
            if (!s_levels.Contains(level)) s_levels.Add(level);
            loadedLevelName = level;
            loadedLevel = s_levels.IndexOf(level);
        }

        public static void LoadLevel(string name) { UnityPlayer.s_pendingLevel = name; }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            UnityPlayer.s_pendingLevel = levelName;
            return UnityPlayer.s_pendingOp = new AsyncOperation();
        }

        public static string persistentDataPath
        {
            get
            {
                string path = UnityPlayer.PersistentDataPath ?? Path.Combine(Path.GetTempPath(), "ZaldaDor");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // The folder that holds Resources (src/Assets), as in the editor.
        public static string dataPath => Path.GetDirectoryName(Resources.Root);

        // The host reaches its servers over the local network.
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        // Nothing is drawn, so the picture is a black PNG of the screen's size, written under persistentDataPath.
        public static void CaptureScreenshot(string filename)
        {
            int w = Screen.width, h = Screen.height;
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + w * 3];
                for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            Chunk(png, "IHDR", new byte[] { (byte)(w >> 24), (byte)(w >> 16), (byte)(w >> 8), (byte)w, (byte)(h >> 24), (byte)(h >> 16), (byte)(h >> 8), (byte)h, 8, 2, 0, 0, 0 });
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            File.WriteAllBytes(Path.Combine(persistentDataPath, filename), png.ToArray());
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            data.CopyTo(body, 4);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            crc = ~crc;
            int n = data.Length;
            s.Write(new[] { (byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n }, 0, 4);
            s.Write(body, 0, body.Length);
            s.Write(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc }, 0, 4);
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }
        // Time not scaled by timeScale: the sum of the frame times the host gave.
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            realtimeSinceStartup += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
        }

        internal static void Reset() { time = deltaTime = timeSinceLevelLoad = realtimeSinceStartup = 0f; timeScale = 1f; }
    }

    // The device's screen, as the UI was laid out for.
    public static class Screen
    {
        public static int width => 960;
        public static int height => 640;
    }

    public static class Debug
    {
        static void Write(string line) { (UnityPlayer.LogSink ?? Console.WriteLine)(line); }
        public static void Log(object message) { Write(message?.ToString() ?? "Null"); }
        public static void LogWarning(object message) { Write("Warning: " + (message?.ToString() ?? "Null")); }
        public static void LogError(object message) { Write("Error: " + (message?.ToString() ?? "Null")); }
        public static void LogException(Exception exception) { Write("Exception: " + exception); }
        public static void LogException(Exception exception, Object context) { Write("Exception: " + exception + (context != null ? "\n  in " + context : "")); }
    }

    public static class SystemInfo
    {
        public static int processorCount => Environment.ProcessorCount;
    }

    // One finger (mouse button 0): pressed only through Touch, which the host's typed line calls; otherwise
    // nothing is pressed and the pointer stays where it was last put.
    public static class Input
    {
        static int s_from = -1, s_until = -1;
        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButton(int button) => button == 0 && s_from <= UnityPlayer.s_frame && UnityPlayer.s_frame <= s_until;
        // Presses at pos (pixels from the bottom-left, as mousePosition) for the next `frames` frames.
        public static void Touch(Vector3 pos, int frames)
        {
            mousePosition = pos;
            s_from = UnityPlayer.s_frame + 1;
            s_until = UnityPlayer.s_frame + Math.Max(1, frames);
        }
        public static LocationService location { get; } = new LocationService();
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public struct LocationInfo
    {
        public float latitude, longitude;
    }

    // The host has no location device: the user has not enabled one, and starting the service fails.
    public class LocationService
    {
        public bool isEnabledByUser => false;
        public LocationServiceStatus status { get; private set; }
        public LocationInfo lastData => default(LocationInfo);
        public void Start() { status = LocationServiceStatus.Failed; }
        public void Stop() { status = LocationServiceStatus.Stopped; }
    }

    public static class Random
    {
        static int s_seed = Environment.TickCount;
        static System.Random s_random = new System.Random(s_seed);
        public static int seed { get => s_seed; set { s_seed = value; s_random = new System.Random(value); } }
        public static int Range(int min, int max) => max > min ? s_random.Next(min, max) : min;
        public static float Range(float min, float max) => min + (float)s_random.NextDouble() * (max - min);
    }
}
