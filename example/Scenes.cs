/*
 * Builds every scene of the build list in code, with no scene assets. Register records each scene
 * name in Names and hands it, with its builder, to Host.RegisterScene. Game creates the managers,
 * the popups under UIManager, a scene root holding the camera, canvas and HUD, and then the stage,
 * its poolers, the player and the trackers; the code comments explain why that order matters.
 * Achievement and Skin each build a root with a back button, a coin count and a scrolling list,
 * and pass these to their scene component. Root, List, Coins, Popup, Player and Hud are builders
 * that these scene methods share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGame.App;
using UnityGame.App.Effect;
using UnityGame.App.Game;
using UnityGame.App.Game.Effect;
using UnityGame.App.Game.Player;
using UnityGame.App.Game.Pooler;
using UnityGame.App.Manager;
using UnityGame.App.Presenter;
using UnityGame.Core.UI;
using UnityGame.Data;
using UnityGame.Utility;
using static Example.Build;
using GameCamera = UnityGame.App.Game.Camera;
using PlayerRenderer = UnityGame.App.Game.Player.Renderer;
using TutorialPrompt = UnityGame.App.Presenter.Tutorial;
using Camera = UnityEngine.Camera;

namespace Example
{
    /// <summary>
    /// The build list (0 Init, 1 Game, then Promotion, Achievement, Skin), each scene built in code
    /// with what its scripts look up (see /tmp/team/scene-survey.md).
    /// </summary>
    public static class Scenes
    {
        /// <summary>Registers the build list; "Promotion" is the Game scene with StagePromotion, started instead of Init.</summary>
        public static void Register()
        {
            // Names is cleared first, so calling Register again gives the same five entries
            // instead of appending duplicates. The order of the Add calls below sets each name's
            // place in Names.
            Names.Clear();
            Add("Init", Init);
            // Game and Promotion share one builder, and the flag decides between them. True swaps
            // Stage for StagePromotion, adds PromotionUI and builds the player before the stage.
            Add("Game", () => Game(false));
            Add("Promotion", () => Game(true));
            Add("Achievement", Achievement);
            Add("Skin", Skin);
        }

        /// <summary>The build list's scene names, in order.</summary>
        public static readonly List<string> Names = new List<string>();

        /// <summary>
        /// Names and Host receive the scene together, so there is one Names entry for each scene
        /// passed to Host.
        /// </summary>
        private static void Add(string name, Action build)
        {
            Names.Add(name);
            Host.RegisterScene(name, build);
        }

        public static void Init()
        {
            // Init is a single object that carries the Init scene component.
            Obj("Init").AddComponent<UnityGame.App.Scene.Init>();
        }

        public static void Game(bool promotion)
        {
            // Managers first: their Awake runs first, so the save is loaded before anyone reads it.
            Obj("SaveManager").AddComponent<SaveManager>();
            // Creates one clip per SoundManager.Se value, named after that value and indexed by
            // the value's number. Each clip is 44100 mono samples at 44100 Hz, so it lasts one
            // second.
            var clips = Enumerable.Range(0, Enum.GetValues(typeof(SoundManager.Se)).Length)
                .Select(x => AudioClip.Create(((SoundManager.Se)x).ToString(), 44100, 1, 44100, false)).ToList();
            // The clip list goes into SoundManager's _SeClips field.
            Obj("SoundManager").Add<SoundManager>("_SeClips", clips);
            Obj("SceneManager").AddComponent<UnityGame.App.Manager.SceneManager>();
            Obj("EffectManager").AddComponent<EffectManager>();
            Obj("GameController").AddComponent<GameController>();
            Obj("IdentificationManager").AddComponent<IdentificationManager>();
            // Each data asset is loaded once here and the same reference is passed to the popups,
            // HUD, camera and stage below.
            var dataGame = Data<DataGame>("Game");
            var dataSkin = Data<DataSkin>("Skin");
            var dataLevel = Data<DataLevel>("Level");

            // Popups opened by type name through UIManager.Show live under it.
            var popups = Ui("UIManager", null);
            // The UIManager object has no parent, so it needs its own Canvas, apart from the scene
            // root's canvas.
            popups.AddComponent<Canvas>();
            popups.AddComponent<UIManager>();
            // The gauge image is also the video button, labelled Continue_Video. Skip is the
            // cancel button.
            Popup<Continue>(popups, (c, ui) =>
            {
                var gauge = Image(ui, "Gauge");
                gauge.gameObject.AddComponent<Button>();
                Text(gauge.gameObject, "Label").Key("Continue_Video");
                Set(c, "_DataGame", dataGame);
                Set(c, "_ImageGauge", gauge);
                Set(c, "_BtnCancel", Button(ui, "Skip").Key("Continue_No"));
            });
            // In Result, the coin text and the video and next buttons become fields, and the
            // animator holds a ShowAds state tied to IsShowAds.
            Popup<Result>(popups, (c, ui) =>
            {
                Text(ui, "Title").Key("Result_Coins");
                Set(c, "_TextGetCoin", Text(ui, "GetCoin"));
                Set(c, "_BtnAds", Button(ui, "Video").Key("Result_Video"));
                Set(c, "_BtnDecide", Button(ui, "Next").Key("Result_Next"));
                Animator(ui, Controller(("ShowAds", 0.3f, "IsShowAds", null)));
            });
            Popup<MessagePopup>(popups, (c, ui) =>
            {
                Set(c, "_Text", Text(ui, "Message"));
                Set(c, "_BtnLeft", Button(ui, "Left"));
                Set(c, "_BtnRight", Button(ui, "Right"));
                Set(c, "_BtnCenter", Button(ui, "Center"));
            });
            Popup<SkinUnlock>(popups, (c, ui) =>
            {
                Text(ui, "Title").Key("SkinUnlock_Title");
                Set(c, "_DataSkin", dataSkin);
                Set(c, "_ImageSkin", Image(ui, "Skin"));
                Set(c, "_BtnDecide", Button(ui, "Ok").Key("Common_Ok"));
            });

            // The scene root: camera, event system and the canvas with the HUD and the game's popups.
            // It comes before the stage so that its Start (the banner) runs before StagePromotion's.
            var canvas = Root("Game", out var cam);
            // Root returns the canvas, and the canvas's parent is the scene root. The Game scene
            // component is added to that root further down.
            var root = canvas.transform.parent.gameObject;
            // The camera gets the camera tag, so tag lookups find this camera.
            cam.tag = Tag.Camera;
            // A z of -10 places the camera in front of sprites that sit at z 0.
            cam.transform.position = new Vector3(0, 0, -10);
            // An orthographic size of 10 is half the view height, so the view shows 20 world
            // units, from -10 to 10 vertically.
            cam.GetComponent<Camera>().orthographicSize = 10;
            cam.AddComponent<GameCamera>();
            cam.Add<BgColorChanger>("_DataLevel", dataLevel);
            // The HUD is added to the canvas before the Top, ResultCommon and other popups, so as
            // an earlier sibling it draws behind them.
            Hud(canvas, dataGame, dataSkin);
            Popup<Top>(canvas, (c, ui) =>
            {
                // The title: a localised logo image with a shine, a shining sprite and the title text.
                var logo = Image(ui, "Logo");
                // ImageSetter receives four sprites, one for each language suffix, each a blank
                // named after its title key.
                logo.gameObject.Add<ImageSetter>("_Sprite_ja", Blank("Title_ja"), "_Sprite_en", Blank("Title_en"),
                    "_Sprite_cn", Blank("Title_cn"), "_Sprite_tw", Blank("Title_tw"));
                logo.gameObject.AddComponent<ShinyUI>();
                var shine = Obj("Shine", ui);
                shine.AddComponent<MeshFilter>();
                shine.AddComponent<MeshRenderer>();
                // The Shine object gets a MeshFilter and MeshRenderer first, then the Shiny
                // component with a blank texture as its _MainTex.
                shine.Add<Shiny>("_MainTex", Blank("Shine"));
                Text(ui, "Title").Key("Top_Title");
                Set(c, "_BtnStart", Button(ui, "Start").Key("Top_Start"));
                var achievement = Button(ui, "Achievement").Key("Top_Achievement");
                // The achievement badge is a child image of its button, so it moves with the
                // button.
                Image(achievement.gameObject, "Badge").gameObject.AddComponent<AchievementBadge>();
                Set(c, "_BtnAchievement", achievement);
                var skin = Button(ui, "Skin").Key("Top_Skin");
                Image(skin.gameObject, "Badge").gameObject.Add<SkinBadge>("_DataSkin", dataSkin);
                Set(c, "_BtnSkin", skin);
                Set(c, "_BtnRanking", Button(ui, "Ranking").Key("Top_Ranking"));
                // The Sound button's two states are its On and Off text children. SwitchUI is
                // given both, and SoundSetting sits on the same object.
                var sound = Button(ui, "Sound", "").gameObject;
                sound.Add<SwitchUI>("_On", Text(sound, "On").Key("Top_SoundOn").gameObject, "_Off", Text(sound, "Off").Key("Top_SoundOff").gameObject);
                sound.AddComponent<SoundSetting>();
                Animator(ui, Controller(("End", 0.3f, "IsEnd", null)));
            });
            // ResultCommon is placed on the scene canvas, not under UIManager, and shows this
            // run's score next to the best.
            Popup<ResultCommon>(canvas, (c, ui) =>
            {
                Set(c, "_DataGame", dataGame);
                Text(ui, "ScoreLabel").Key("Result_Score");
                Set(c, "_TextScore", Text(ui, "Score"));
                Text(ui, "BestLabel").Key("Result_Best");
                Set(c, "_TextHighScore", Text(ui, "Best"));
            });
            Popup<ContinueCount>(canvas, (c, ui) => Set(c, "_Text", Text(ui, "Count")));
            Popup<Loginbonus>(canvas, (c, ui) =>
            {
                // Loginbonus data is loaded only here. The popup also receives the shared skin
                // data and four prefabs for its rows and items.
                Set(c, "_DataLoginbonus", Data<DataLoginbonus>("Loginbonus"));
                Set(c, "_DataSkin", dataSkin);
                Set(c, "_PrefabUI", Prefabs.LoginbonusUI);
                Set(c, "_PrefabItemS", Prefabs.LoginbonusItemS);
                Set(c, "_PrefabItemL", Prefabs.LoginbonusItemL);
                Set(c, "_PrefabItemSkin", Prefabs.LoginbonusItemSkin);
            });
            Obj("AdInterstitial", canvas).Add<UnityGame.App.Presenter.AdInterstitial>("_DataSystem", Data<DataSystem>("System"));
            // The review question: nothing in the game starts it but its own Start, so it asks each time the scene loads.
            Obj("Review", canvas).AddComponent<Review>();
            // The Game scene component is added to the root after the canvas and its children
            // already exist.
            root.AddComponent<UnityGame.App.Scene.Game>();
            // The stage, its poolers and the player sit outside the scene root, so that showing
            // another scene (which switches the root's children off) leaves a run's state alone.
            if (promotion)
            {
                // The player comes first here, so that StagePromotion's speed for the picked level is
                // set after Mover's base speed when play starts.
                Player(dataGame);
            }
            var stage = Obj("Stage", null, Tag.Game.Stage);
            if (promotion)
            {
                // Each level becomes one named set in the order of dataLevel.Levels. For example,
                // a level with Lv 3 becomes "Level 3" with that level attached.
                var sets = dataLevel.Levels.Select(x => new StagePromotion.SetData { Name = $"Level {x.Lv}", Level = x }).ToList();
                stage.Add<StagePromotion>("_DataSkin", dataSkin, "_SetData", sets);
                // PromotionUI exists only in the promotion build and sits under UIManager with the
                // other popups.
                Popup<PromotionUI>(popups, (c, ui) =>
                {
                    // The Item button is made inactive and handed over as _OriginalItem, so the
                    // template itself never appears in the list.
                    var item = Button(ui, "Item", "");
                    item.gameObject.SetActive(false);
                    Set(c, "_OriginalItem", item.gameObject);
                });
            }
            else
            {
                stage.AddComponent<Stage>();
            }
            // GetComponent<Stage> also returns components derived from Stage, so this one block
            // fills the data fields of whichever stage kind was added.
            var s = stage.GetComponent<Stage>();
            Set(s, "_DataLevel", dataLevel);
            Set(s, "_DataStage", Data<DataStage>("Stage"));
            // Both the fixed and the regular stage and background data go to the stage.
            Set(s, "_DataStageFixed", Data<DataStage>("StageFixed"));
            Set(s, "_DataBgObject", Data<DataBgObject>("BgObject"));
            Set(s, "_DataBgObjectFixed", Data<DataBgObject>("BgObjectFixed"));
            // There is one pooler per road piece, created in the order of RoadType's values,
            // Straight through Levelup. Each pooler has its own tag.
            Obj("RoadStraightPooler", null, Tag.Pooler.RoadStright).AddComponent<RoadStraightPooler>();
            Obj("RoadCurveLPooler", null, Tag.Pooler.RoadCurveL).AddComponent<RoadCurveLPooler>();
            Obj("RoadCurveSPooler", null, Tag.Pooler.RoadCurveS).AddComponent<RoadCurveSPooler>();
            Obj("RoadCurvePointPooler", null, Tag.Pooler.RoadCurvePoint).AddComponent<RoadCurvePointPooler>();
            Obj("RoadLevelupPooler", null, Tag.Pooler.RoadLevelup).AddComponent<RoadLevelupPooler>();
            Obj("PostPooler", null, Tag.Pooler.Post).AddComponent<PostPooler>();
            Obj("BgObjectPooler", null, Tag.Pooler.BgObject).AddComponent<BgObjectPooler>();
            Obj("CoinPooler", null, Tag.Pooler.Coin).AddComponent<CoinPooler>();
            // Outside promotion, the player comes after the stage and poolers.
            if (!promotion)
            {
                Player(dataGame);
            }
            // Recorder, Analytics, DateTime and HighScore are parentless, like the stage, and sit
            // outside the scene root.
            Obj("Recorder").Add<Recorder>("_DataAchievement", Data<DataAchievement>("Achievement"));
            Obj("Analytics", null, Tag.Analytics).Add<Analytics>("_DataSkin", dataSkin);
            Obj("DateTime", null, Tag.DateTime).AddComponent<GetTimeFromNICT>();
            var high = Obj("HighScore", null, Tag.Game.HighScore);
            // HighScore toggles only the Marker child. The HighScore object itself keeps its tag
            // and stays findable.
            high.Add<HighScore>("_Marker", Sprite(high, "Marker", false).gameObject);

        }

        /// <summary>The achievement list, shown over Game: back, the coin count and the items in a ScrollRect.</summary>
        public static void Achievement()
        {
            // These scenes do not use their camera, so the out value is discarded.
            var canvas = Root("Achievement", out _);
            var back = Button(canvas, "Back").Key("Common_Back");
            Coins(canvas);
            // The scene component goes on the root, the canvas's parent. It receives its data,
            // back button, item prefab and list content as name/value pairs.
            canvas.transform.parent.gameObject.Add<UnityGame.App.Scene.Achievement>("_DataAchievement", Data<DataAchievement>("Achievement"),
                "_BtnBack", back, "_PrefabItem", Prefabs.AchievementItem, "_Content", List(canvas));
        }

        /// <summary>The skin list, shown over Game: back, the coin count, random unlock and video buttons, the items in a ScrollRect.</summary>
        public static void Skin()
        {
            var canvas = Root("Skin", out _);
            var back = Button(canvas, "Back").Key("Common_Back");
            Coins(canvas);
            // A single controller with one Play state is shared by the random-unlock and video
            // buttons.
            var play = Controller(("Play", 1f, null, "IsPlay"));
            var random = Button(canvas, "UnlockRandom").Key("Skin_Random");
            Animator(random.gameObject, play);
            var video = Button(canvas, "AdsVideo").Key("Skin_Video");
            Animator(video.gameObject, play);
            // The cost and coin texts are children of their buttons and are passed in as separate
            // fields.
            canvas.transform.parent.gameObject.Add<UnityGame.App.Scene.Skin>("_DataSkin", Data<DataSkin>("Skin"), "_BtnBack", back,
                "_PrefabItem", Prefabs.SkinItem, "_Content", List(canvas), "_BtnUnlockRandom", random, "_BtnAdsVideo", video,
                "_TextUnlockRandomCost", Text(random.gameObject, "Cost"), "_TextAddAdsCoin", Text(video.gameObject, "Coins"));
        }

        /// <summary>A scene root as Scene.Base looks it up: a camera, an event system and a canvas with a CanvasGroup (returned).</summary>
        private static GameObject Root(string name, out GameObject cam)
        {
            // The root has no parent. The camera, EventSystem and canvas are its children, in that
            // order.
            var root = Obj(name);
            cam = Obj("Main Camera", root);
            cam.AddComponent<Camera>();
            Obj("EventSystem", root).AddComponent<EventSystem>();
            var canvas = Ui("Canvas", root);
            canvas.AddComponent<Canvas>();
            // The CanvasGroup goes on the same canvas that is returned, so callers build their UI
            // under it.
            canvas.AddComponent<CanvasGroup>();
            return canvas;
        }

        /// <summary>A ScrollRect "List" and its "Content", which is returned.</summary>
        private static Transform List(GameObject parent)
        {
            var list = Ui("List", parent);
            var content = Ui("Content", list);
            // Content's RectTransform becomes the ScrollRect's content, and callers attach list
            // items under the returned transform.
            list.AddComponent<ScrollRect>().content = content.GetComponent<RectTransform>();
            return content.transform;
        }

        /// <summary>The coin count: the icon coins fly to, the count and the parent of flying coins.</summary>
        private static void Coins(GameObject parent)
        {
            // The icon carries the HUD coin tag, and CoinPresenter receives its transform as
            // _Coin.
            var icon = Image(parent, "CoinIcon", Tag.Hud.Coin);
            Text(parent, "Coins").gameObject.Add<CoinPresenter>("_Coin", icon.transform);
            // CoinFly has the UI coin tag and no component of its own.
            Ui("CoinFly", parent, Tag.UI.Coin);
        }

        /// <summary>A popup: the component on an object whose child "UI" is what opens and closes.</summary>
        public static T Popup<T>(GameObject parent, Action<T, GameObject> fill) where T : UIBase
        {
            // The object is named after the component type. For example, Popup<Result> gives an
            // object "Result" with a child "UI".
            var go = Ui(typeof(T).Name, parent);
            var ui = Ui("UI", go);
            var c = go.AddComponent<T>();
            // _UI is set before fill runs, so the callback only adds children and other fields.
            Set(c, "_UI", ui);
            fill(c, ui);
            return c;
        }

        private static void Player(DataGame dataGame)
        {
            // The player is parentless and tagged as the player, which is the tag Coin looks up
            // when it flies its coins.
            var go = Obj("Player", null, Tag.Player);
            var car = Obj("Car", go);
            var body = Sprite(car, "Body");
            var shadow = Sprite(car, "Shadow");
            // The shadow sits 0.1 units right of the body and 0.1 units below it.
            shadow.transform.localPosition = new Vector3(0.1f, -0.1f, 0);
            var trail = Obj("Trail", go).AddComponent<TrailRenderer>();
            var trailPerfect = Obj("TrailPerfect", go).AddComponent<TrailRenderer>();
            var particle = Obj("Particle", go).AddComponent<ParticleSystem>();
            var dead = Sprite(go, "DeadEffect", false).gameObject;
            // PerfectEffect is Effector's perfect effect, and the fever burst hangs beneath it.
            var perfect = Obj("PerfectEffect", go, null, false);
            var fever = Obj("FeverParticle", perfect);
            // The ParticleSystem is added to the FeverParticle object itself and handed to it as
            // _Particle.
            fever.Add<FeverParticle>("_Particle", fever.AddComponent<ParticleSystem>());
            go.Add<Provider>("_DataPlayer", Data<DataPlayer>("Player"), "_DataGame", dataGame);
            go.AddComponent<Mover>();
            go.AddComponent<Inputter>();
            // Effector and PlayerRenderer are given the same body sprite renderer.
            go.Add<Effector>("_Trail", trail, "_TrailPerfect", trailPerfect, "_Particle", particle,
                "_EffectDead", dead, "_RendererBody", body, "_EffectPerfect", perfect);
            go.AddComponent<Perfector>();
            go.Add<PlayerRenderer>("_RendererBody", body, "_RendererShadow", shadow);
            go.AddComponent<Rigidbody2D>();
            // A radius of 0.25 gives the car a round collider 0.5 units across.
            go.AddComponent<CircleCollider2D>().radius = 0.25f;
        }

        private static void Hud(GameObject canvas, DataGame dataGame, DataSkin dataSkin)
        {
            // The HUD is tagged and holds the coin count, the perfect and level-up presenters and
            // the tutorial.
            var hud = Ui("Hud", canvas, Tag.UI.Hud);
            Coins(hud);
            var perfect = Ui("Perfect", hud);
            Text(perfect, "Text");
            perfect.Add<PerfectPresenter>("_DataGame", dataGame);
            var levelup = Ui("Levelup", hud);
            // LevelupPresenter receives the Root child, which holds the keyed level-up text,
            // rather than its own object.
            var levelupRoot = Ui("Root", levelup);
            Text(levelupRoot, "Text").Key("Game_Levelup");
            levelup.Add<LevelupPresenter>("_Root", levelupRoot);
            var tutorial = Ui("Tutorial", hud);
            var tutorialRoot = Ui("Root", tutorial, null, false);
            // The state machine trigger is added only to the Complete state's behaviours, so its
            // events come from that state.
            var complete = ScriptableObject.CreateInstance<ObservableStateMachineTrigger>();
            var controller = Controller(("Appear", 0.2f, "IsAppear", null), ("Release", 0.2f, "IsRelease", null),
                ("Complete", 0.5f, "IsComplete", null), ("Reset", 0.2f, null, "IsReset"));
            // First throws if no state has that name; the Controller call just above creates a
            // Complete state.
            controller.States.First(x => x.Name == "Complete").Behaviours.Add(complete);
            Animator(tutorialRoot, controller);
            // The list starts with null at index 0, so the prompts fall at 1 to 4: TapAndHold 1,
            // KeepHolding 2, ReleaseNow 3, Completed 4.
            var texts = new List<GameObject> { null };
            texts.AddRange(new[] { ("TapAndHold", "Tap and hold"), ("KeepHolding", "Keep holding"), ("ReleaseNow", "Release now!"), ("Completed", "Completed!") }
                .Select(x => Text(tutorialRoot, x.Item1, x.Item2, false).gameObject));
            // The tutorial presenter gets the animated root and the indexed prompt list.
            tutorial.Add<TutorialPrompt>("_Root", tutorialRoot, "_Texts", texts);
        }
    }
}
