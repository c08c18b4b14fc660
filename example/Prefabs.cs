using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App;
using UnityGame.App.Game;
using UnityGame.App.Game.Effect;
using UnityGame.App.Presenter;
using UnityGame.Data;
using static Example.Build;

namespace Example
{
    /// <summary>
    /// The prefabs the scripts load from Resources, and the ones scenes hold references to.
    /// Road shapes follow RoadUtil: a piece starts at its origin on the centre line facing up;
    /// straights are one unit long (stretched to their Length); curves turn left by 90 degrees
    /// round a point Radius to the left (mirrored when flipped). The road is 5 wide.
    /// </summary>
    public static class Prefabs
    {
        public const float HalfWidth = 2.5f;
        private const float Wall = 0.2f;

        /// <summary>Login bonus list and its items, achievement and skin items (scene references, not Resources paths).</summary>
        public static GameObject LoginbonusUI, LoginbonusItemS, LoginbonusItemL, LoginbonusItemSkin, AchievementItem, SkinItem;

        public static void Register()
        {
            Host.BuildPrefab("Game/Straight", () => Straight("Straight"));
            Host.BuildPrefab("Game/Levelup", () => Straight("Levelup"));
            Host.BuildPrefab("Game/CurveL", () => Curve("CurveL", RoadUtil.CurveLRadius));
            Host.BuildPrefab("Game/CurveS", () => Curve("CurveS", RoadUtil.CurveSRadius));
            Host.BuildPrefab("Game/CurvePoint", () => Road("CurvePoint"));
            Host.BuildPrefab("Game/Post", Post);
            Host.BuildPrefab("Game/BgObject", BgObject);
            Host.BuildPrefab("Game/Coin", Coin);
            Host.BuildPrefab("UI/CoinUI", CoinUI);
            foreach (var skin in Data<DataSkin>("Skin").Skins)
            {
                Host.BuildPrefab("Skin/" + skin.Name, () => Obj(skin.Name).Add<PrefabSkin>("Thumbnail", Blank(skin.Name)).gameObject);
            }
            var dataSkin = Data<DataSkin>("Skin");
            LoginbonusItemS = Host.BuildPrefab("Host/LoginbonusItemS", () => LoginbonusItem("ItemS", dataSkin));
            LoginbonusItemL = Host.BuildPrefab("Host/LoginbonusItemL", () => LoginbonusItem("ItemL", dataSkin));
            LoginbonusItemSkin = Host.BuildPrefab("Host/LoginbonusItemSkin", () => LoginbonusItem("ItemSkin", dataSkin));
            LoginbonusUI = Host.BuildPrefab("Host/LoginbonusUI", () =>
            {
                var ui = Ui("LoginbonusUI", null);
                Text(ui, "Title").Key("Loginbonus_Title");
                Ui("DailyBonusList", ui);
                Button(ui, "ButtonClaim").Key("Common_Claim");
                return ui;
            });
            AchievementItem = Host.BuildPrefab("Host/AchievementItem", Achievement);
            SkinItem = Host.BuildPrefab("Host/SkinItem", Skin);
        }

        private static GameObject Road(string name)
        {
            var go = Obj(name);
            var sr = go.AddComponent<SpriteRenderer>();
            sr.sprite = Blank(name);
            go.Add<Road>("_Renderer", sr);
            return go;
        }

        /// <summary>One unit along up: the surface and a wall on each side.</summary>
        private static GameObject Straight(string name)
        {
            var go = Road(name);
            Box(go, "Surface", Tag.Game.Road, new Vector2(0, 0.5f), new Vector2(2 * HalfWidth, 1));
            Box(go, "WallL", Tag.Game.Dead, new Vector2(-HalfWidth - Wall / 2, 0.5f), new Vector2(Wall, 1), DeadLayer);
            Box(go, "WallR", Tag.Game.Dead, new Vector2(HalfWidth + Wall / 2, 0.5f), new Vector2(Wall, 1), DeadLayer);
            return go;
        }

        /// <summary>
        /// A left turn round (-r, 0): the surface is the box round the quarter ring, the outer walls
        /// close it on the right and at the top (a car that does not drift runs into the top one),
        /// the perfect-start zone lies across the entry and the perfect-end zone across the exit
        /// (the last 20 degrees of the turn and a little past it).
        /// </summary>
        private static GameObject Curve(string name, float r)
        {
            var go = Road(name);
            var outer = r + HalfWidth;
            Box(go, "Surface", Tag.Game.Road, new Vector2((HalfWidth - r) / 2, outer / 2), new Vector2(HalfWidth + r, outer));
            Box(go, "WallR", Tag.Game.Dead, new Vector2(HalfWidth + Wall / 2, (outer + Wall) / 2), new Vector2(Wall, outer + Wall), DeadLayer);
            Box(go, "WallT", Tag.Game.Dead, new Vector2((HalfWidth + Wall - r) / 2, outer + Wall / 2), new Vector2(HalfWidth + Wall + r, Wall), DeadLayer);
            Box(go, "PerfectStart", Tag.Game.PerfectStart, new Vector2(0, 0.25f), new Vector2(2 * HalfWidth, 1.5f));
            var x0 = -r - 0.5f;
            var x1 = -r + r * Mathf.Cos(70 * Mathf.Deg2Rad);
            Box(go, "PerfectEnd", Tag.Game.PerfectEnd, new Vector2((x0 + x1) / 2, r), new Vector2(x1 - x0, 2 * HalfWidth));
            return go;
        }

        private static GameObject Post()
        {
            var go = Obj("Post");
            var paper = Sprite(go, "Paper").gameObject;
            var body = Sprite(go, "Body").gameObject;
            var score = Obj("Score", go);
            var text = Obj("Text", score).AddComponent<TextMesh>();
            var effect = Obj("Effect", go, null, false);
            var particle = Obj("Particle", effect);
            particle.Add<PostParticle>("_Particle", particle.AddComponent<ParticleSystem>(),
                "_ParticleFever", Obj("Fever", particle).AddComponent<ParticleSystem>());
            go.Add<Post>("_Paper", paper, "_PostBody", body, "_ScoreText", text, "_SpritePostIn", Blank("PostIn"));
            return go;
        }

        private static GameObject BgObject()
        {
            var go = Obj("BgObject");
            var owner = typeof(BgObject);
            var setting = new System.Func<string, object>(name => Build.New(owner, "SpriteSettings", "SettingDatas", Build.Array(owner, "SettingData",
                Build.New(owner, "SettingData", "Type", BgObjectColorType.Main, "Sprite", Blank(name)),
                Build.New(owner, "SettingData", "Type", BgObjectColorType.Shade, "Sprite", Blank(name + "Shade"), "Offset", new Vector2(0.2f, -0.2f)))));
            go.Add<BgObject>("_DataBgObjectColor", Data<DataBgObjectColor>("BgObjectColor"),
                "_Rendereres", new[] { Sprite(go, "Main"), Sprite(go, "Shade") },
                "_SpriteSettings", Build.Array(owner, "SpriteSettings", setting("Tree"), setting("House")));
            return go;
        }

        private static GameObject Coin()
        {
            var go = Obj("Coin");
            go.AddComponent<SpriteRenderer>().sprite = Blank("Coin");
            go.Add<Coin>("_Fever", Sprite(go, "Fever", false).gameObject);
            return go;
        }

        private static GameObject CoinUI()
        {
            var go = Ui("CoinUI", null);
            Image(go, "Image");
            go.AddComponent<CoinUI>();
            return go;
        }

        /// <summary>An achievement: backgrounds and actions in AchievementStatus order (skip, skipped, claim, complete).</summary>
        private static GameObject Achievement()
        {
            var go = Ui("Item", null);
            var bg = go.AddComponent<Image>();
            go.AddComponent<CanvasGroup>();
            var no = Text(go, "No");
            var condition = Text(go, "Condition");
            var gauge = Ui("Gauge", go).AddComponent<Slider>();
            var progress = Text(go, "Progress");
            var reward = Text(Ui("Reward", go), "Coin");
            var skip = Button(go, "Skip");
            go.Add<UnityGame.App.Presenter.AchievementItem>("_Data", Data<DataAchievement>("Achievement"), "_ImageBg", bg, "_TextId", no, "_TextCommnet", condition,
                "_SliderGauge", gauge, "_TextProgress", progress, "_TextRewardCoin", reward, "_TextSkipCoin", skip.GetComponentInChildren<Text>(),
                "_Actions", new[] { skip.gameObject, Text(go, "Skipped").Key("Achievement_Skipped").gameObject,
                    Button(go, "Claim").Key("Common_Claim").gameObject, Text(go, "Complete").Key("Achievement_Complete").gameObject },
                "_SpritesBg", new[] { Blank("BgInProgress"), Blank("BgLocked"), Blank("BgDone"), Blank("BgComplete") });
            return go;
        }

        /// <summary>A skin: thumbnail, lock, selected marker and the actions in SkinItem's order (buy, video, login bonus).</summary>
        private static GameObject Skin()
        {
            var go = Ui("Item", null);
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            go.AddComponent<CanvasGroup>();
            go.Add<UnityGame.App.Presenter.SkinItem>("_ImageThumbnail", Image(go, "Thumbnail"), "_Lock", Image(go, "Lock").gameObject,
                "_Selected", Text(go, "Selected").Key("Skin_Selected").gameObject,
                "_Actions", new[] { Button(go, "Buy").gameObject, Button(go, "Watch").gameObject, Button(go, "Loginbonus").Key("Skin_Loginbonus").gameObject },
                "_MaterialLock", new Material(Shader.Find("UI/Lock")), "_LockColorCoin", new Color(0.2f, 0.2f, 0.2f), "_LockColorOther", new Color(0.4f, 0.4f, 0.6f));
            return go;
        }

        private static GameObject LoginbonusItem(string name, DataSkin dataSkin)
        {
            var go = Ui(name, null);
            go.AddComponent<Image>().sprite = Blank(name);
            var day = Text(go, "Day");
            var amount = Text(go, "Amount");
            var check = Image(go, "Check");
            Text(check.gameObject, "Mark", "✓");
            go.Add<LoginbonusItem>("_DataSkin", dataSkin, "_SpriteBgOff", Blank("BgOff"), "_SpriteBgOn", Blank("BgOn"),
                "_TextDay", day, "_TextAmount", amount, "_ImageCheck", check, "_ImageSkin", Image(go, "Skin"));
            Ui("Coin", go);
            return go;
        }
    }
}
