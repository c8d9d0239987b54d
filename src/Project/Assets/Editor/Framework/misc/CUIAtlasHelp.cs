/*
 * Reads sprite data from a UIAtlas prefab fetched by path through IResourceManager: one method
 * copies a named sprite's inner rectangle, and the other returns the atlas texture or falls back
 * to a separate texture resource.
 */
namespace ZaldaDor.Framework
{
    using ZaldaDor.Framework.Resource;
    using UnityEngine;

    public static class CUIAtlasHelp
    {
        /// <summary>
        /// The Rect is written only on success, so on any false return the caller's value stays as
        /// it was.
        /// </summary>
        public static bool GetImageRect(ref Rect result, string atlasPath, string itemName)
        {
             GameObject obj2 = IResourceManager.GetInstance().GetGameObj(atlasPath);
            if (null == obj2)
            {
                return false;
            }
             UIAtlas atlas = obj2.GetComponent<UIAtlas>();
            if (null == atlas)
            {
                return false;
            }
             UIAtlas.Sprite sprite = atlas.GetSprite(itemName);
            if (sprite != null)
            {
                result.x = sprite.inner.x;
                result.y = sprite.inner.y;
                result.width = sprite.inner.width;
                result.height = sprite.inner.height;
                return true;
            }
            return false;
        }

        public static Texture2D GetImageTexuture(string atlasPath)
        {
             GameObject obj2 = IResourceManager.GetInstance().GetGameObj(atlasPath);
             UIAtlas atlas = (null != obj2) ? obj2.GetComponent<UIAtlas>() : null;
             Material spriteMaterial = (null != atlas) ? atlas.spriteMaterial : null;
            if (null != spriteMaterial)
            {
                // If the material's texture is not a Texture2D this returns null and does not try
                // the fallback below.
                return (spriteMaterial.mainTexture as Texture2D);
            }
            // Reached when the prefab, its UIAtlas or its material is missing; for example
            // atlasPath "ui/main" looks up "ui/main2D".
            return IResourceManager.GetInstance().GetTexture(atlasPath + "2D");
        }
    }
}
