// The dance's prefabs, read off their scripts: the beat keys' atlas (ui/beatkey/beatkey_items: the sprites the
// keys draw and judge by, blank), the stage's windows that CGameMain loads (the song's info, the props in the
// dance, the classical keyboard, the three play modes' panels) and the results (Wnd_Complete, DanceScoreRoot).
using UnityEngine;

namespace ZaldaDor.Host
{
    public static partial class CSceneTable
    {
        static partial void AddDancePrefabs()
        {
            s_Prefabs["ui/beatkey/beatkey_items"] = BuildBeatKeyItems;
            s_Prefabs["Model/skeleton/misc/boy/B_WIN02"] = () => NewAnimPrefab("B_WIN02");
            s_Prefabs["Model/skeleton/misc/girl/G_WIN02"] = () => NewAnimPrefab("G_WIN02");
        }

        // 动作: 带 Animation 的预制体, 它的 clip 是空白的动作 (教学结束时的胜利动作)
        private static GameObject NewAnimPrefab(string name)
        {
            GameObject root = new GameObject(name);
            root.AddComponent<Animation>().clip = new AnimationClip { name = name };
            return root;
        }

        // 节奏键图集: 一张空白贴图, 各键的图块 (键的判定框取图块的大小)
        private static GameObject BuildBeatKeyItems()
        {
            GameObject root = new GameObject("beatkey_items");
            UIAtlas atlas = root.AddComponent<UIAtlas>();
            atlas.spriteMaterial = new Material((Shader)null) { mainTexture = new Texture2D(1024, 1024, TextureFormat.ARGB32, false) };
            string[] keys = { "key_G", "key_G2", "key_H", "key_H2", "key_P", "key_P2", "BallBG", "BallBG_H", "BallEnd", "BallEnd_H", "border_G", "border_G_H", "hold_bg" };
            string[] marks = { "help_G0", "help_P0", "help_B0", "help_H0", "perfect", "PERFECT2", "cool", "nice", "miss", "miss_1", "crit1", "crit2", "crit3",
                "point", "arrow", "ball_Active", "ball_Active_H", "Ball-FX3", "partHoldStar", "hold_2", "countdownBG", "1", "h_perfect_1", "h_cool_1", "h_nice_1", "h_miss_1", "pat1", "pat4" };
            foreach (string name in keys)
            {
                atlas.spriteList.Add(new UIAtlas.Sprite { name = name, outer = new Rect(0f, 0f, 100f, 100f), inner = new Rect(0f, 0f, 100f, 100f) });
            }
            foreach (string name in marks)
            {
                atlas.spriteList.Add(new UIAtlas.Sprite { name = name, outer = new Rect(0f, 0f, 60f, 60f), inner = new Rect(0f, 0f, 60f, 60f) });
            }
            return root;
        }
    }
}
