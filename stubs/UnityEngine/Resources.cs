// Stand-in for UnityEngine's Resources and TextAsset: Load reads a file under UnityPlayer.ResourcesRoot by
// its path without extension (any extension; names compared ignoring case) and gives it as a TextAsset (a sound
// file as an AudioClip).
// A path with no file gives the prefab the host builds for it (UnityPlayer.OnLoadPrefab); a load typed as
// art (texture, material, clip) gives a blank placeholder, since no art is shipped; so does a model or an
// animation (ArtPrefab); else null, as Unity gives for a missing asset.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public byte[] bytes { get; }
        internal TextAsset(byte[] bytes) { this.bytes = bytes; }
        public string text => new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true).ReadToEnd();
    }

    public static class Resources
    {
        static string s_found;

        // UnityPlayer.ResourcesRoot, else the first src/Assets/Resources above the program's folder.
        internal static string Root
        {
            get
            {
                if (UnityPlayer.ResourcesRoot != null) return UnityPlayer.ResourcesRoot;
                for (string d = AppContext.BaseDirectory; s_found == null && d != null; d = Path.GetDirectoryName(d))
                    if (Directory.Exists(Path.Combine(d, "src", "Assets", "Resources"))) s_found = Path.Combine(d, "src", "Assets", "Resources");
                return s_found ?? Path.Combine(AppContext.BaseDirectory, "Resources");
            }
        }

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance)
        {
            string dir = Root;
            string[] parts = path.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length - 1 && dir != null; i++) dir = Match(Directory.Exists(dir) ? Directory.GetDirectories(dir) : new string[0], parts[i], false);
            string file = dir == null || parts.Length == 0 || !Directory.Exists(dir) ? null : Match(Directory.GetFiles(dir), parts[parts.Length - 1], true);
            if (file == null)
            {
                GameObject prefab = UnityPlayer.LoadPrefab(path);
                if (systemTypeInstance.IsInstanceOfType(prefab)) return prefab;
                // art (a texture, material, clip...) is not shipped: a load typed as art gives a blank placeholder
                bool art = typeof(Object).IsAssignableFrom(systemTypeInstance) && systemTypeInstance != typeof(Object) && systemTypeInstance != typeof(TextAsset)
                    && systemTypeInstance != typeof(GameObject) && !typeof(Component).IsAssignableFrom(systemTypeInstance);
                return art ? (Object)Activator.CreateInstance(systemTypeInstance, true) : null;
            }
            byte[] bytes = File.ReadAllBytes(file);
            Object asset = (Object)AudioClip.FromWav(bytes) ?? new TextAsset(bytes);
            asset.name = Path.GetFileNameWithoutExtension(file);
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        // A model or an animation is art, so its prefab is a blank placeholder: a role's body (Model/boy/boy,
        // Model/girl/Low/girl, Model/Npc/<id>/<id>) has the bones the scripts find, a piece of clothing
        // (ModelItems/<sex>/<cat>/<idx>/<id>) is an empty object, an animation (Model/skeleton/<name>) is an
        // object whose Animation holds a clip of 2 seconds. Anything else: null.
        internal static GameObject ArtPrefab(string path)
        {
            string p = path.Replace('\\', '/').ToLowerInvariant();
            string name = p.Substring(p.LastIndexOf('/') + 1);
            if (p.StartsWith("model/skeleton/"))
            {
                GameObject anim = new GameObject(name);
                anim.AddComponent<Animation>().clip = new AnimationClip { name = name, length = 2f };
                return anim;
            }
            if (p.StartsWith("modelitems/")) return new GameObject(name);
            if (!p.StartsWith("model/boy/") && !p.StartsWith("model/girl/") && !p.StartsWith("model/npc/")) return null;
            GameObject role = new GameObject(name);
            Transform bone = new GameObject("Bip01").transform;
            bone.parent = role.transform;
            new GameObject("Bip01 Footsteps").transform.parent = bone;
            foreach (string b in new[] { "Bip01 Pelvis", "Bip01 Spine", "Bip01 Spine1", "Bip01 Spine2", "Bip01 Head" })
            {
                Transform child = new GameObject(b).transform;
                child.parent = bone;
                bone = child;
            }
            return role;
        }

        static string Match(string[] entries, string name, bool stripExtension)
        {
            Array.Sort(entries, StringComparer.Ordinal);
            foreach (string e in entries)
            {
                if (e.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                string n = stripExtension ? Path.GetFileNameWithoutExtension(e) : Path.GetFileName(e);
                if (string.Equals(n, name, StringComparison.OrdinalIgnoreCase)) return e;
            }
            return null;
        }

        // The asset is freed: the loaded object counts as destroyed; a later Load reads the file again.
        public static void UnloadAsset(Object assetToUnload)
        {
            if ((object)assetToUnload != null) assetToUnload.m_destroyed = true;
        }

        // Nothing is held besides what the scripts reference, so this is done at once.
        public static AsyncOperation UnloadUnusedAssets()
        {
            GC.Collect();
            return new AsyncOperation { isDone = true, progress = 1f };
        }
    }
}
