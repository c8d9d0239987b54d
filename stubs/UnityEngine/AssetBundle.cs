// Stand-in for UnityEngine's AssetBundle: no Unity bundle can be read here, so a bundle made from memory
// holds its bytes as its main asset (a TextAsset, or an AudioClip for a sound file) and is done at once.
// A bundle of art (the bytes "UnityFS " and the asset's path: no art is shipped) holds the blank placeholder
// that Resources gives for that path (Resources.ArtPrefab).
namespace UnityEngine
{
    public class AssetBundle : Object
    {
        public Object mainAsset { get; private set; }

        public static AssetBundleCreateRequest CreateFromMemory(byte[] bytes)
        {
            AssetBundle bundle = new AssetBundle();
            bundle.mainAsset = (Object)AudioClip.FromWav(bytes) ?? new TextAsset(bytes);
            if (bundle.mainAsset is TextAsset art && art.text.StartsWith("UnityFS "))
            {
                UnityPlayer.s_buildingPrefab = true;
                try { bundle.mainAsset = Resources.ArtPrefab(art.text.Substring(8).Trim()); }
                finally { UnityPlayer.s_buildingPrefab = false; }
            }
            return new AssetBundleCreateRequest { assetBundle = bundle, isDone = true, progress = 1f };
        }

        public Object[] LoadAllAssets()
        {
            return new Object[] { mainAsset };
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                mainAsset = null;
            }
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }
}
