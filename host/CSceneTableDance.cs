// The dance's prefabs, read off their scripts: the beat keys' atlas (ui/beatkey/beatkey_items: the sprites the
// keys draw and judge by, blank), the stage's windows that CGameMain loads (the song's info, the props in the
// dance, the classical keyboard, the three play modes' panels) and the results (Wnd_Complete, DanceScoreRoot).
using UnityEngine;

namespace ZaldaDor.Host
{
    public static partial class CSceneTable
    {
        /// <summary>
        /// Each builder is registered under the exact path string that prefab lookups use, so
        /// renaming a key leaves that prefab unfound. Wnd_Complete is built as a bare GameObject
        /// with no script or children. AddDanceModes is not called here: it is handed to AddToScene
        /// under "stage", because it attaches scripts to objects it looks up in that scene.
        /// </summary>
        static partial void AddDancePrefabs()
        {
            s_Prefabs["ui/beatkey/beatkey_items"] = BuildBeatKeyItems;
            s_Prefabs["Prefab/WndMusicInfo"] = BuildMusicInfo;
            s_Prefabs["ui/props/UIprops"] = BuildPropsInDance;
            s_Prefabs["ui/beatkey/New Anjian/BeatKeyClassical"] = BuildClassicalKeys;
            s_Prefabs["Prefab/Wnd_Complete"] = () => new GameObject("Wnd_Complete");
            s_Prefabs["Prefab/DanceScoreRoot"] = BuildDanceScoreRoot;
            AddToScene("stage", AddDanceModes);
        }

        // 空白图集 (有贴图, 无图块): 读 mainTexture 的精灵用它
        private static UIAtlas s_BlankAtlas;
        /// <summary>
        /// The blank atlas is created on the first call and reused afterwards, so every sprite made
        /// through this helper shares one atlas, one material and one 256 by 256 ARGB32 texture.
        /// Sprites made with NewWidget&lt;UISprite&gt; directly get no atlas at all.
        /// </summary>
        private static UISprite NewSprite(string name, GameObject parent)
        {
            // UIAtlas is a Unity object, so this comparison uses Unity's overloaded equality. If
            // the BlankAtlas object has been destroyed, the field also counts as null and a fresh
            // atlas is built.
            if (null == s_BlankAtlas)
            {
                s_BlankAtlas = new GameObject("BlankAtlas").AddComponent<UIAtlas>();
                // The texture is created without a mip chain (the last argument is false) and is
                // never filled. Only its existence as mainTexture matters to the sprites that read
                // it.
                s_BlankAtlas.spriteMaterial = new Material((Shader)null) { mainTexture = new Texture2D(256, 256, TextureFormat.ARGB32, false) };
            }
            UISprite sprite = NewWidget<UISprite>(name, parent);
            sprite.atlas = s_BlankAtlas;
            return sprite;
        }

        // 歌曲信息 (舞台开场): 歌名、歌手、BPM 三位、难度、星级
        private static GameObject BuildMusicInfo()
        {
            // The root is made inactive before any script is added, so no Awake or OnEnable runs
            // on a half-filled object. The SetActive(true) at the end wakes uiMusicInfo with every
            // reference below already assigned. The other dance builders follow the same pattern,
            // except the atlas.
            GameObject root = new GameObject("WndMusicInfo");
            root.SetActive(false);
            uiMusicInfo info = root.AddComponent<uiMusicInfo>();
            info.m_WndFxRoot = NewObj("Fx", root);
            info.m_WndTexture = NewWidget<UITexture>("Cover", root);
            info.m_LabelMusicName = NewWidget<UILabel>("MusicName", root);
            info.m_LabelSinger = NewWidget<UILabel>("Singer", root);
            info.m_SingerDash = NewObj("SingerDash", root).transform;
            info.m_BPM0 = NewSprite("BPM0", root);
            info.m_BPM1 = NewSprite("BPM1", root);
            info.m_BPM2 = NewSprite("BPM2", root);
            info.m_Difficute = NewSprite("Difficulty", root);
            // The array length, seven, is the number of star objects the script receives: Star0 to
            // Star6, all direct children of the root.
            info.m_SpritStars = new GameObject[7];
            for (int i = 0; i < info.m_SpritStars.Length; ++i)
            {
                info.m_SpritStars[i] = NewObj("Star" + i, root);
            }
            root.SetActive(true);
            return root;
        }

        // 跳舞时的道具栏 (三格, 取自 Config/propEquipCfg) 与表情按钮 BtnFace0..3 (广播 106)
        private static GameObject BuildPropsInDance()
        {
            GameObject root = new GameObject("UIprops");
            root.SetActive(false);
            uiPropEquipInDance props = root.AddComponent<uiPropEquipInDance>();
            // Three slots, Prop0 to Prop2, are built. Each slot's Icon and Count are children of
            // the slot's own object, not of the root.
            props.m_uiEquipPropArr = new uiEquipItemInDance[3];
            for (int i = 0; i < 3; ++i)
            {
                uiEquipItemInDance item = NewWidget<uiEquipItemInDance>("Prop" + i, root);
                item.m_uiIcon = NewWidget<UITexture>("Icon", item.gameObject);
                item.m_uiCount = NewWidget<UILabel>("Count", item.gameObject);
                props.m_uiEquipPropArr[i] = item;
            }
            // The script is given a single root, the window itself.
            props.m_roots = new Transform[] { root.transform };
            props.m_faceList = new UISprite[4];
            for (int i = 0; i < 4; ++i)
            {
                // NewButton gets the root both as parent and as target, with the handler name
                // OnClkFace0 to OnClkFace3 matching the button's index. The array stores the
                // "Fill" sprite made inside each button, not the button itself.
                props.m_faceList[i] = NewSprite("Fill", NewButton("BtnFace" + i, root, root, "OnClkFace" + i));
            }
            props.m_midi = new AudioClip();
            root.SetActive(true);
            return root;
        }

        // 经典键盘: 方向键 triggerKeyUp / triggerKeyLeft / triggerKeyDown 与判定键 triggerJudgement (OnButtonClickProc),
        // 键位组 (至多七个键), 来回的小球与判定点, 评价
        private static GameObject BuildClassicalKeys()
        {
            GameObject root = new GameObject("BeatKeyClassical");
            root.SetActive(false);
            uiClassicKey keys = root.AddComponent<uiClassicKey>();
            // The ball parts hang under RootBall, while the keys, finish move and level hang under
            // RootOther. Moving one root therefore moves only its own group.
            keys.m_uiRootBall = NewObj("RootBall", root).transform;
            keys.m_uiRootOther = NewObj("RootOther", root).transform;
            keys.m_uiJudgePoint = NewObj("JudgePoint", keys.m_uiRootBall.gameObject);
            keys.m_uiBallBG = NewObj("BallBG", keys.m_uiRootBall.gameObject);
            // The track is 600 wide and the ball 40, so the track is fifteen ball widths long (600
            // / 40 = 15). Both are 40 high.
            keys.m_uiBallBG.transform.localScale = new Vector3(600f, 40f, 1f);
            keys.m_uiBall = NewObj("Ball", keys.m_uiRootBall.gameObject);
            keys.m_uiBall.transform.localScale = new Vector3(40f, 40f, 1f);
            keys.m_uiBallShadow = NewObj("BallShadow", keys.m_uiRootBall.gameObject);
            GameObject group = NewObj("KeyGroup", keys.m_uiRootOther.gameObject);
            keys.m_keyGroup = group.AddComponent<uiKeyGroup>();
            // Seven keys are built, Key0 to Key6. Each is scaled 60 by 60 and keeps its "Sprite"
            // child as m_keyRoot.
            keys.m_keyGroup.m_keys = new uiKey[7];
            for (int i = 0; i < 7; ++i)
            {
                uiKey key = NewWidget<uiKey>("Key" + i, group);
                key.transform.localScale = new Vector3(60f, 60f, 1f);
                key.m_keyRoot = NewSprite("Sprite", key.gameObject);
                keys.m_keyGroup.m_keys[i] = key;
            }
            // The order of these names is load-bearing: the assignments below read bg by index.
            // Inserting or removing a name shifts every later field onto the wrong object.
            string[] bgs = { "BgLeft", "BgMiddle", "BgRight", "BgLightLeft", "BgLightMiddle", "BgLightRight", "FinishMove", "FinishMoveLeft", "FinishMoveMiddle", "FinishMoveRight", "FinishMoveFX1", "FinishMoveFX2" };
            GameObject[] bg = new GameObject[bgs.Length];
            for (int i = 0; i < bgs.Length; ++i)
            {
                bg[i] = NewObj(bgs[i], group);
            }
            keys.m_keyGroup.m_bgLeft = bg[0];
            keys.m_keyGroup.m_bgMiddle = bg[1];
            keys.m_keyGroup.m_bgRight = bg[2];
            keys.m_keyGroup.m_bgLightLeft = bg[3];
            keys.m_keyGroup.m_bgLightMiddle = bg[4];
            keys.m_keyGroup.m_bgLightRight = bg[5];
            // Index 6, named "FinishMove", becomes m_bgFinishMoveRoot, the parent-like entry for
            // the FinishMove group. It is a sibling of the other background objects inside
            // KeyGroup, not their parent.
            keys.m_keyGroup.m_bgFinishMoveRoot = bg[6];
            keys.m_keyGroup.m_bgFinishMoveLeft = bg[7];
            keys.m_keyGroup.m_bgFinishMoveMiddle = bg[8];
            keys.m_keyGroup.m_bgFinishMoveRight = bg[9];
            keys.m_keyGroup.m_bgFinishMoveFX1 = bg[10];
            keys.m_keyGroup.m_bgFinishMoveFX2 = bg[11];
            // This second "FinishMove" object is separate from bg[6]. It sits under RootOther and
            // is the one stored as m_uiFinishMove.
            keys.m_uiFinishMove = NewObj("FinishMove", keys.m_uiRootOther.gameObject);
            keys.m_uiRootLevel = NewObj("Level", keys.m_uiRootOther.gameObject);
            keys.m_uiLevel = NewSprite("Num", keys.m_uiRootLevel);
            GameObject eval = NewObj("Evaluation", root);
            // The chained assignment stores the same uiKeyEvaluation both on the keyboard script
            // and in the local used to fill its fields.
            uiKeyEvaluation evaluation = keys.m_uiKeyEvaluation = eval.AddComponent<uiKeyEvaluation>();
            // The Perfect branch gets a light, a result, a count group (Count100, Count10, Count1)
            // and a ratio group (Integer, Digital). The Other branch below gets only a light and a
            // result.
            evaluation.m_rootPerfect = NewObj("Perfect", eval).transform;
            evaluation.m_perfectLightEffect = NewSprite("Light", evaluation.m_rootPerfect.gameObject);
            evaluation.m_perfectResult = NewSprite("Result", evaluation.m_rootPerfect.gameObject);
            evaluation.m_perfectCount = NewObj("Count", evaluation.m_rootPerfect.gameObject).transform;
            evaluation.m_count100 = NewSprite("Count100", evaluation.m_perfectCount.gameObject);
            evaluation.m_count10 = NewSprite("Count10", evaluation.m_perfectCount.gameObject);
            evaluation.m_count1 = NewSprite("Count1", evaluation.m_perfectCount.gameObject);
            evaluation.m_perfectRatio = NewObj("Ratio", evaluation.m_rootPerfect.gameObject).transform;
            evaluation.m_ratioInteger = NewSprite("Integer", evaluation.m_perfectRatio.gameObject);
            evaluation.m_ratioDigital = NewSprite("Digital", evaluation.m_perfectRatio.gameObject);
            evaluation.m_rootOther = NewObj("Other", eval).transform;
            evaluation.m_otherLightEffect = NewSprite("Light", evaluation.m_rootOther.gameObject);
            evaluation.m_otherResult = NewSprite("Result", evaluation.m_rootOther.gameObject);
            keys.m_effectBeatKey = NewObj("EffectBeat", root);
            keys.m_effectUpKey = NewObj("EffectUp", root);
            keys.m_effectLeftKey = NewObj("EffectLeft", root);
            keys.m_effectDownKey = NewObj("EffectDown", root);
            keys.m_effectFinishMove = NewObj("EffectFinishMove", root);
            // All four trigger buttons send OnButtonClickProc to the same root script, so they
            // differ only by their object names.
            foreach (string name in new[] { "triggerJudgement", "triggerKeyUp", "triggerKeyLeft", "triggerKeyDown" })
            {
                NewButton(name, root, root, "OnButtonClickProc");
            }
            root.SetActive(true);
            return root;
        }

        // 舞台的三种玩法面板: 普通 (胜点, 每两段的段结果), 心动, 积分
        private static void AddDanceModes()
        {
            // GameObject.Find only returns active objects, but Transform.Find also returns
            // inactive children. Using it from the camera down means GameDancing and its mode
            // objects are found even while hidden. If any path is missing, the .gameObject access
            // throws, so this must run only once the stage scene's hierarchy exists.
            GameObject dancing = GameObject.Find("UI Root (2D)/Camera").transform.Find("GameDancing").gameObject;
            GameObject normal = dancing.transform.Find("ModeNormal").gameObject;
            uiDanceModeNormal modeNormal = normal.AddComponent<uiDanceModeNormal>();
            modeNormal.m_Stage0 = NewObj("Stage0", normal);
            // GameStage0 starts with zero roles. Stage1 and StagePVE are plain objects with no
            // script.
            modeNormal.m_Stage0.AddComponent<GameStage0>().Roles = new GameStageRole[0];
            modeNormal.m_Stage1 = NewObj("Stage1", normal);
            modeNormal.m_StagePVE = NewObj("StagePVE", normal);
            modeNormal.m_WinPoint0 = NewObj("WinPoint0", normal);
            modeNormal.m_WinPoint1 = NewObj("WinPoint1", normal);
            modeNormal.m_WinPoint2 = NewObj("WinPoint2", normal);
            modeNormal.m_uiRootSectionResult = NewWidget<GameStageSectionResult>("SectionResult", normal);
            // The section result's list of per-role entries starts empty.
            modeNormal.m_uiRootSectionResult.m_listSectionUI = new GameStageSectionRole[0];
            // The heart mode receives its script with no fields assigned.
            dancing.transform.Find("ModeHeart").gameObject.AddComponent<uiDanceModeHeart>();
            GameObject score = dancing.transform.Find("ModeScore").gameObject;
            uiDanceModeScore modeScore = score.AddComponent<uiDanceModeScore>();
            modeScore.m_StagePVE = NewObj("StagePVE", score);
            modeScore.m_uiRoot = NewObj("Root", score);
            // The score mode's roles array starts empty, like the normal mode's.
            modeScore.m_Roles = new GameStageRoleScore[0];
        }

        // 成绩: 自己的分数与评价 (十秒后自动再来一首: 101), 收入, 各玩家的名次 (Role0..Role3), 回大厅 (BtnReturn: 100)
        private static GameObject BuildDanceScoreRoot()
        {
            GameObject root = new GameObject("DanceScoreRoot");
            root.SetActive(false);
            GameObject role3D = NewObj("3DRoot", root);
            // WatchPos is created as a sibling of RolePos under 3DRoot, not as its child, and its
            // transform becomes the role's watch position.
            NewObj("RolePos", role3D).AddComponent<DanceScoreRole>().m_uiWatchPos = NewObj("WatchPos", role3D).transform;
            GameObject uiCamera = NewUICamera(NewObj("UIRoot", root));     // 成绩界面自带 UI 摄像机 (消息框在它下面)
            GameObject my = NewObj("MyScore", uiCamera);
            uiDanceScoreMyScore myScore = my.AddComponent<uiDanceScoreMyScore>();
            NewButton("BtnShareScore", my, my, "OnClkShareMyScore");      // 分享成绩 (ShareSDK)
            // The stored value is the Transform of the "Zero" sprite inside "Score", not the
            // sprite component.
            myScore.m_ObjZero = NewSprite("Zero", NewObj("Score", my)).transform;
            myScore.m_LabelMusicName = NewWidget<UILabel>("MusicName", my);
            myScore.m_LabelBPM = NewWidget<UILabel>("BPM", my);
            myScore.m_MyLevel = NewSprite("Level", NewObj("LevelRoot", my));
            myScore.m_MusicICON = NewWidget<UITexture>("MusicIcon", my);
            myScore.m_SpriteTime = NewSprite("Time", my);
            myScore.m_MsgType = NewSprite("MsgType", my);
            myScore.m_Audio0 = new AudioClip();
            myScore.m_Audio1 = new AudioClip();
            myScore.m_Audio2 = new AudioClip();
            GameObject revenue = NewObj("Revenue", my);
            myScore.m_RevenueDetail = revenue.AddComponent<uiDanceRevenue>();
            myScore.m_RevenueDetail.m_ExpRoot = NewObj("Exp", revenue).transform;
            myScore.m_RevenueDetail.m_ExpValue = NewWidget<UILabel>("ExpValue", revenue);
            myScore.m_RevenueDetail.m_GoldRoot = NewObj("Gold", revenue).transform;
            myScore.m_RevenueDetail.m_GoldValue = NewWidget<UILabel>("GoldValue", revenue);
            // Both flag arrays have five entries and are filled in one loop. The created objects
            // therefore alternate ExpFlag0, GoldFlag0, ExpFlag1 and so on under Revenue.
            myScore.m_RevenueDetail.m_ExpFlagList = new Transform[5];
            myScore.m_RevenueDetail.m_GoldFlagList = new Transform[5];
            for (int i = 0; i < 5; ++i)
            {
                myScore.m_RevenueDetail.m_ExpFlagList[i] = NewObj("ExpFlag" + i, revenue).transform;
                myScore.m_RevenueDetail.m_GoldFlagList[i] = NewObj("GoldFlag" + i, revenue).transform;
            }
            // BtnContinue targets the MyScore object, so OnClkContinue is sent to
            // uiDanceScoreMyScore.
            NewButton("BtnContinue", my, my, "OnClkContinue");
            myScore.m_WndRoles = new GameObject[4];
            for (int i = 0; i < 4; ++i)
            {
                // The four player entries are children of the UI camera, not of MyScore, though
                // MyScore's script holds them in m_WndRoles by index.
                GameObject role = NewObj("Role" + i, uiCamera);
                uiDanceScorePlayerScore player = role.AddComponent<uiDanceScorePlayerScore>();
                player.m_LabelName = NewWidget<UILabel>("Name", role);
                player.m_LabelScore = NewWidget<UILabel>("Score", role);
                player.m_ObjIfMySelf = NewObj("IfMySelf", role);
                // m_ObjFocus holds the button object itself, whose OnClkFocus goes to the entry's
                // own uiDanceScorePlayerScore.
                player.m_ObjFocus = NewButton("BtnFocus", role, role, "OnClkFocus");
                player.m_SpriteRate = NewSprite("Rate", role);
                player.m_Type = NewSprite("Type", role);
                player.m_SignX = NewObj("SignX", role);
                player.m_SpriteWinPt = NewSprite("WinPt", role);
                player.m_MaxPerfectCount = NewWidget<UILabel>("MaxCombo", role);
                myScore.m_WndRoles[i] = role;
            }
            // BtnReturn is a widget carrying uiDanceScoreReturn, not a NewButton, so no handler
            // name is wired here.
            NewWidget<uiDanceScoreReturn>("BtnReturn", uiCamera);
            root.SetActive(true);
            return root;
        }

        // 节奏键图集: 一张空白贴图, 各键的图块 (键的判定框取图块的大小)
        private static GameObject BuildBeatKeyItems()
        {
            // Unlike the other builders, this root is never deactivated, and UIAtlas is given its
            // material before any sprite is listed.
            GameObject root = new GameObject("beatkey_items");
            UIAtlas atlas = root.AddComponent<UIAtlas>();
            atlas.spriteMaterial = new Material((Shader)null) { mainTexture = new Texture2D(1024, 1024, TextureFormat.ARGB32, false) };
            // There are 13 key names and 42 mark names, 55 entries in all. A sprite name missing
            // from these lists is not in the atlas.
            string[] keys = { "key_G", "key_G2", "key_H", "key_H2", "key_P", "key_P2", "BallBG", "BallBG_H", "BallEnd", "BallEnd_H", "border_G", "border_G_H", "hold_bg" };
            string[] marks = { "help_G0", "help_P0", "help_B0", "help_H0", "perfect", "PERFECT2", "cool", "nice", "miss", "miss_1", "crit1", "crit2", "crit3",
                "point", "arrow", "ball_Active", "ball_Active_H", "Ball-FX3", "partHoldStar", "hold_2", "countdownBG", "countdown1", "countdown2", "countdown3", "1", "2", "3", "4", "5", "6", "7", "8", "9", "h_perfect_1", "h_cool_1", "h_nice_1", "h_miss_1", "perfect_1", "cool_1", "nice_1", "pat1", "pat4" };
            foreach (string name in keys)
            {
                // Every key entry has the same outer and inner rectangle at the texture's origin,
                // 100 by 100. With the key's judging box taken from the sprite size, that box is
                // 100 by 100 for all thirteen keys.
                atlas.spriteList.Add(new UIAtlas.Sprite { name = name, outer = new Rect(0f, 0f, 100f, 100f), inner = new Rect(0f, 0f, 100f, 100f) });
            }
            foreach (string name in marks)
            {
                // Marks use a smaller 60 by 60 rectangle at the same origin. All 55 entries
                // therefore overlap on the texture, which matters only for size, not for pixels.
                atlas.spriteList.Add(new UIAtlas.Sprite { name = name, outer = new Rect(0f, 0f, 60f, 60f), inner = new Rect(0f, 0f, 60f, 60f) });
            }
            return root;
        }
    }
}
