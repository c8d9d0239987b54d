// Stand-in for UnityEngine's AssetBundle: no Unity bundle can be read here, so a bundle made from memory
// holds its bytes as its main asset (a TextAsset, or an AudioClip for a sound file) and is done at once.
namespace UnityEngine
{
    public class AssetBundle : Object
    {
        public Object mainAsset { get; private set; }

        public static AssetBundleCreateRequest CreateFromMemory(byte[] bytes)
        {
            AssetBundle bundle = new AssetBundle();
            bundle.mainAsset = (Object)AudioClip.FromWav(bytes) ?? new TextAsset(bytes);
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
