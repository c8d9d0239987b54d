// Stand-in for NGUI's UIAtlas: the sprite list of an atlas texture held as data (name, outer and inner rects
// in pixels); nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    public class Sprite
    {
        public string name;
        public Rect outer;
        public Rect inner;
    }

    public Material spriteMaterial;
    public List<Sprite> spriteList = new List<Sprite>();

    public Texture texture { get { return spriteMaterial != null ? spriteMaterial.mainTexture : null; } }

    public Sprite GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        return spriteList.Find(s => s.name == name);
    }
}
