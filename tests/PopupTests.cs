/*
 * Drives the game's popups through UIManager on a built scene and checks when each one opens and
 * closes and which callbacks fire. Managers builds a disabled Stage, a SaveManager and the
 * UIManager root. Popup builds each popup under that root with an inner "UI" object as its _UI
 * field, so Shown reads visibility from that child. Tests hook popup streams to Log and compare
 * the recorded order in _Log. Status pushed into the Stage drives ResultCommon and the choice
 * between Continue and Result, and Loginbonus waits on a local TimeServer.
 */
using System;
using System.Collections.Generic;
using Example;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App.Game;
using UnityGame.App.Game.Define;
using UnityGame.App.Manager;
using UnityGame.App.Presenter;
using UnityGame.Core.UI;
using UnityGame.Data;
using UnityGame.Utility;
using Xunit;

// Popups under the game's UIManager, with a Stage whose streams they follow (its own Start,
// which lays the road, is left off).
public class PopupTests : HostTest
{
    /// <summary>
    /// The asserts compare this list as a whole, so the order of subscriptions and callbacks
    /// matters.
    /// </summary>
    readonly List<string> _Log = new List<string>();
    Stage _Stage;
    SaveManager _Save;
    GameObject _Popups;

    void Managers()
    {
        _Stage = Build.Obj("Stage", tag: "Game/Stage").Add<Stage>();
        // With the Stage disabled its Start does not run, and the tests push status, posts and
        // coins into it by hand.
        _Stage.enabled = false;
        _Save = Build.Obj("Save").Add<SaveManager>();
        _Popups = Build.Obj("UIManager");
        _Popups.Add<UIManager>();
    }

    /// <summary>
    /// Builds an object named after P under the UIManager root, with a child "UI" that becomes the
    /// popup's _UI. The fields function gets that child so it can build controls inside it, and
    /// returns more name/value pairs. All pairs go to Add as one flat array of names alternating
    /// with values.
    /// </summary>
    P Popup<P>(Func<GameObject, object[]> fields = null) where P : UIBase
    {
        var go = Build.Ui(typeof(P).Name, _Popups);
        var ui = Build.Ui("UI", go);
        var all = new List<object> { "_UI", ui };
        // A null fields function leaves _UI as the only assigned field.
        all.AddRange(fields?.Invoke(ui) ?? new object[0]);
        return go.Add<P>(all.ToArray());
    }

    Result ResultPopup() => Popup<Result>(ui => new object[] { "_BtnDecide", Build.Button(ui, "Decide"), "_BtnAds", Build.Button(ui, "Ads"), "_TextGetCoin", Build.Text(ui, "Coin") });

    Continue ContinuePopup()
    {
        return Popup<Continue>(ui =>
        {
            var gauge = Build.Ui("Gauge", ui);
            // The gauge carries a Button as well as the Image, so a test can tap the gauge through
            // its Image.
            gauge.Add<Button>();
            return new object[] { "_DataGame", Build.Data<DataGame>("Game"), "_ImageGauge", gauge.Add<Image>() };
        });
    }

    /// <summary>
    /// Visibility is the active state of the inner _UI child, not of the popup object itself.
    /// </summary>
    static bool Shown(UIBase popup) => T.Get<GameObject>(popup, "_UI").activeSelf;

    static Button Btn(UIBase popup, string field) => T.Get<Button>(popup, field);

    void Log<X>(IObservable<X> stream, string text) => stream.Subscribe(_ => _Log.Add(text));

    [Fact]
    public void UIBase_OpensInRealTimeAndDecideClosesItOnceThenRunsTheCloseAction()
    {
        Result result = null;
        T.Scene(() =>
        {
            Managers();
            result = ResultPopup();
        });
        // One frame so the built objects get Start before the test subscribes to their streams.
        Host.Step(0);
        var status = GameStatus.Init;
        _Stage.OnGameStatusStream().Subscribe(x => status = x);
        Log(result.OnOpen(), "open");
        Log(result.OnDecideObservable(), "decide");
        Log(result.OnClose(), "close");

        // Game time is frozen, so the open and close below can only finish if the popup runs on
        // unscaled time.
        Time.timeScale = 0;
        // Show finds the popup by its type name, and SetClose adds the action expected to run
        // after the close stream.
        UIManager.Instance.Show(nameof(Result), null).SetClose(() => _Log.Add("closed"));
        Assert.True(Shown(result));
        // 0.25 s at 1/60 s per frame is 15 frames.
        T.Run(0.25f);
        Assert.Equal(new[] { "open" }, _Log);

        T.Click(Btn(result, "_BtnDecide"));
        // The second tap shows that decide fires once: the log gets a single "decide".
        T.Click(Btn(result, "_BtnDecide"));
        // The status is already Reset right after the taps, before the close finishes.
        Assert.Equal(GameStatus.Reset, status);
        T.Run(0.25f);
        Assert.False(Shown(result));
        Assert.Equal(new[] { "open", "decide", "close", "closed" }, _Log);
    }

    [Fact]
    public void UIBase_CancelFromTheContinueCountdownRunsOnceAndStillCloses()
    {
        Continue cont = null;
        T.Scene(() =>
        {
            Managers();
            cont = ContinuePopup();
        });
        Host.Step(0);
        Log(cont.OnCancelObservable(), "cancel");
        UIManager.Instance.Show(nameof(Continue), null).SetCancel(() => _Log.Add("cancelled")).SetClose(() => _Log.Add("closed"));

        // 4.8 s is 288 frames with nothing logged. The next 0.8 s, 336 frames in all, must bring
        // cancel, the cancel action and the close action in that order.
        T.Run(4.8f);
        Assert.Empty(_Log);
        T.Run(0.8f);
        Assert.Equal(new[] { "cancel", "cancelled", "closed" }, _Log);
        Assert.False(Shown(cont));
    }

    [Fact]
    public void ResultCommon_OffersAContinueOncePerRunAndOnlyFromTheContinueScore()
    {
        ResultCommon common = null;
        Continue cont = null;
        Result result = null;
        T.Scene(() =>
        {
            Managers();
            common = Popup<ResultCommon>(ui => new object[] { "_DataGame", Build.Data<DataGame>("Game"), "_TextScore", Build.Text(ui, "Score"), "_TextHighScore", Build.Text(ui, "High") });
            cont = ContinuePopup();
            result = ResultPopup();
        });
        Host.Step(0);
        // Each status change is followed by 0.3 s, 18 frames, so the popups have time to react.
        void Status(GameStatus s)
        {
            _Stage.SetGameStatus(s);
            T.Run(0.3f);
        }

        // A run with no posts ends on Result, not Continue.
        Status(GameStatus.Gameover);
        Assert.True(Shown(result));
        Assert.False(Shown(cont));
        T.Click(Btn(result, "_BtnDecide"));
        T.Run(0.3f);
        // Decide on Result also hides ResultCommon.
        Assert.False(Shown(common));

        Status(GameStatus.Init);
        // Init starts a new run before the post.
        _Stage.DonePost(0); // score 1
        Status(GameStatus.Gameover);
        Assert.True(Shown(cont));
        Assert.False(Shown(result));
        Assert.Equal("1", T.Get<Text>(common, "_TextScore").text);
        // Tapping the gauge hides both Continue and ResultCommon.
        T.Click(T.Get<Image>(cont, "_ImageGauge").GetComponent<Button>());
        T.Run(0.3f);
        Assert.False(Shown(common));
        Assert.False(Shown(cont));

        // Game then Gameover with no Init is the same run after the continue, so Result shows and
        // no second Continue.
        Status(GameStatus.Game);
        Status(GameStatus.Gameover);
        Assert.True(Shown(result));
        Assert.False(Shown(cont));
        T.Click(Btn(result, "_BtnDecide"));
        // A new Init makes Continue available again, with no new post.
        Status(GameStatus.Init);
        Status(GameStatus.Gameover);
        Assert.True(Shown(cont));
    }

    [Fact]
    public void Loginbonus_OpensOnANewDayPaysTheDayAndWrapsAfterTheLast()
    {
        // Every request gets JSON whose "st" is the current Unix time in seconds.
        using var server = new TimeServer("{\"st\":" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + "}");
        GetTimeFromNICT.Url = server.Url;
        Loginbonus bonus = null;
        var answered = false;
        void Make()
        {
            Managers();
            // answered turns true once the time object streams a non-null value.
            Build.Obj("Time", tag: "DateTime").Add<GetTimeFromNICT>().OnStream().Where(x => x != null).Subscribe(_ => answered = true);
            Build.Obj("CoinParent", tag: "UI/Coin");
            bonus = Popup<Loginbonus>(ui => new object[]
            {
                "_DataLoginbonus", Build.Data<DataLoginbonus>("Loginbonus"), "_DataSkin", Build.Data<DataSkin>("Skin"),
                "_PrefabUI", Host.BuildPrefab("Test/LoginbonusUI", () =>
                {
                    var p = Build.Ui("LoginbonusUI", null);
                    Build.Ui("DailyBonusList", p);
                    Build.Button(p, "ButtonClaim");
                    return p;
                }),
                "_PrefabItemS", Item("Test/ItemS"), "_PrefabItemL", Item("Test/ItemL"), "_PrefabItemSkin", Item("Test/ItemSkin"),
            });
        }
        Host.BuildPrefab("UI/CoinUI", () => Build.Ui("CoinUI", null));
        T.Scene(Make);
        // Last bonus taken a day ago with a count of 4, so this start is a new day and the fifth
        // item is current.
        _Save.Game.LoginbonusTicks = DateTime.Now.AddDays(-1).Ticks;
        _Save.Game.LoginbonusCount = 4;
        // The login skin is owned, so the last day pays coins.
        _Save.Game.Skins.Add(new SaveManager.SkinData { ID = 4 });
        // The popup opens only after the time answer comes back over the socket, so frames are
        // stepped until then.
        Wait(() => Shown(bonus));
        // Opening stamps today's date into the save.
        Assert.Equal(DateTime.Now.Date, new DateTime(_Save.Game.LoginbonusTicks).Date);
        T.Run(1f);

        var items = bonus.GetComponentsInChildren<LoginbonusItem>();
        Assert.Equal(5, items.Length);
        Assert.Equal(LoginbonusItem.ShowTypeDef.ReceivedCurrent, items[4].ShowType);
        // ButtonClaim is the only Button built under the popup.
        T.Click(bonus.GetComponentInChildren<Button>());
        T.Run(0.3f);
        Assert.Equal(100, _Save.Coin);
        // After the last day the count wraps to 0.
        Assert.Equal(0, _Save.Game.LoginbonusCount);
        Assert.False(Shown(bonus));

        answered = false;
        // A second scene on the same save, already stamped today, must pay nothing and keep the
        // popup hidden.
        T.Scene(Make, "Again");
        Assert.Equal(100, _Save.Coin);
        Wait(() => answered);
        // Five more frames after the answer, so a late open would show.
        T.Steps(5);
        Assert.False(Shown(bonus));
    }

    /// <summary>
    /// Registers an item prefab. _ImageCheck and _ImageSkin both get the same check image.
    /// </summary>
    static GameObject Item(string path)
    {
        return Host.BuildPrefab(path, () =>
        {
            var go = Build.Ui("Item", null);
            go.Add<Image>();
            Build.Ui("Coin", go);
            var check = Build.Ui("Check", go).Add<Image>();
            go.Add<LoginbonusItem>("_DataSkin", Build.Data<DataSkin>("Skin"), "_TextDay", Build.Text(go, "Day"), "_TextAmount", Build.Text(go, "Amount"), "_ImageCheck", check, "_ImageSkin", check);
            return go;
        });
    }

    // Steps frames until the condition holds, for at most ten seconds of real time.
    static void Wait(Func<bool> done)
    {
        var end = DateTime.UtcNow.AddSeconds(10);
        while (!done() && DateTime.UtcNow < end)
        {
            Host.Step(1 / 60f);
            // The sleep gives the socket thread wall-clock time, since the answer does not come
            // from frames.
            System.Threading.Thread.Sleep(5);
        }
        // Fails the test if ten seconds pass without the condition.
        Assert.True(done());
    }
}
