// Stand-in for NGUI's UISprite: a named sprite of an atlas, with its fill amount; its texture and UV rect
// come from the atlas's sprite data. Nothing is drawn.
using UnityEngine;

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;

    float mFill = 1f;
    public float fillAmount { get { return mFill; } set { mFill = Mathf.Clamp01(value); } }

    // A texture set on the sprite stands in for its atlas's; null goes back to the atlas's.
    Texture mTex;
    public Texture mainTexture { get { return mTex != null ? mTex : atlas != null ? atlas.texture : null; } set { mTex = value; } }

    UIAtlas.Sprite GetSprite() { return atlas != null ? atlas.GetSprite(spriteName) : null; }

    // The sprite's inner rect as a fraction of the atlas texture (origin bottom-left, as UVs are).
    public Rect innerUV
    {
        get
        {
            UIAtlas.Sprite sp = GetSprite();
            Texture tex = mainTexture;
            if (sp == null || tex == null || tex.width == 0 || tex.height == 0) return new Rect(0f, 0f, 0f, 0f);
            Rect r = sp.inner;
            return new Rect(r.x / tex.width, 1f - (r.y + r.height) / tex.height, r.width / tex.width, r.height / tex.height);
        }
    }

    // Scales the sprite to the pixel size of its sprite in the atlas.
    public void MakePixelPerfect()
    {
        UIAtlas.Sprite sp = GetSprite();
        if (sp != null) transform.localScale = new Vector3(sp.outer.width, sp.outer.height, 1f);
    }
}
