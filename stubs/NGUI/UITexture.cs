// Stand-in for NGUI's UITexture: a widget showing one texture through a material/shader over a UV rect;
// it keeps them, nothing is drawn.
using UnityEngine;

public class UITexture : UIWidget
{
    public Texture mainTexture;
    public Material material;
    public Shader shader;
    public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}
