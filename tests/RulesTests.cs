/*
 * Tests the achievement Recorder, the coin rules, the coin pooler and an unanswered time request.
 * Managers builds a disabled Stage, a Provider tagged Player and a SaveManager, plus any extras,
 * then steps one frame. Recorder builds achievement data from the given list and adds a Recorder
 * that reads it. Play runs one whole run from Init to Gameover. Progress shows only released
 * achievements, so the next one appears as each is done.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using UniRx;
using UnityEngine;
using UnityGame.App.Game;
using UnityGame.App.Game.Define;
using UnityGame.App.Game.Player;
using UnityGame.App.Game.Pooler;
using UnityGame.App.Manager;
using UnityGame.Data;
using UnityGame.Utility;
using Xunit;
using C = UnityGame.Data.AchievementConditions;

// The Recorder and the coin rules run on a Stage whose own Start (the road) is left off; the
// runs are played on its streams: p post, P perfect turn, m plain turn, f/F fever on/off.
public class RulesTests : HostTest
{
    Stage _Stage;
    Provider _Player;
    SaveManager _Save;

    /// <summary>
    /// more runs inside the scene build, so its objects are made in the same frame as the managers.
    /// </summary>
    void Managers(System.Action more = null)
    {
        T.Scene(() =>
        {
            _Stage = Build.Obj("Stage", tag: "Game/Stage").Add<Stage>();
            _Stage.enabled = false;
            _Player = Build.Obj("Player", tag: "Player").Add<Provider>();
            _Save = Build.Obj("Save").Add<SaveManager>();
            more?.Invoke();
        });
        // One frame so Start runs before the test plays.
        Host.Step(0);
    }

    void Recorder(params (C Type, int Amount)[] list)
    {
        var data = ScriptableObject.CreateInstance<DataAchievement>();
        // IDs run from 1 in list order.
        data.Achievements = list.Select((x, i) => new AchievementParam { ID = i + 1, Type = x.Type, Amount = x.Amount }).ToList();
        Managers(() => Build.Obj("Recorder").Add<Recorder>("_DataAchievement", data));
    }

    void Play(string run)
    {
        // Init first so each run starts fresh, then Game.
        _Stage.SetGameStatus(GameStatus.Init);
        _Stage.SetGameStatus(GameStatus.Game);
        var posts = 0;
        foreach (var e in run)
        {
            switch (e)
            {
                // Posts are counted from 0 within each run.
                case 'p': _Stage.DonePost(posts++); break;
                case 'P': _Player.SetPerfectTurn(true); break;
                case 'm': _Player.SetPerfectTurn(false); break;
                case 'f': _Stage.SetFever(true); break;
                case 'F': _Stage.SetFever(false); break;
            }
        }
        // Fever is turned off before Gameover so a run that ends in fever still closes it.
        _Stage.SetFever(false);
        _Stage.SetGameStatus(GameStatus.Gameover);
    }

    // (count, status) of each achievement released so far.
    string Progress() => string.Join(" ", _Save.Game.Acievements.Select(x => x.Count + (x.Status == AchievementStatus.Done ? "done" : "")));

    [Fact]
    public void Recorder_BestOfConditionsKeepTheBestRunThenReleaseTheNext()
    {
        Recorder((C.PefectCombo, 3), (C.ScoreDuringFever, 2));
        Assert.Equal("0", Progress());
        // The best streak here is 2 perfect turns. The later single P does not lower it, and PPPP
        // completes it with the count held at the amount 3.
        Play("PPmPP");
        Assert.Equal("2", Progress());
        Play("P");
        Assert.Equal("2", Progress());
        Play("PPPP");
        Assert.Equal("3done 0", Progress());
        // Only the middle post falls inside fever, so the count is 1.
        Play("pfpFp");
        Assert.Equal("3done 1", Progress());
        Play("fpp");
        Assert.Equal("3done 2done", Progress());
    }

    [Fact]
    public void Recorder_TotalConditionsAddUpAcrossRunsAndStopAtTheAmount()
    {
        Recorder((C.PerfectTurn, 3), (C.FeverTotal, 2), (C.ScoreTotal, 4));
        // 2 + 2 perfect turns reach the amount 3. fFf turns fever on twice, and pp + pp posts add
        // up to the score total of 4.
        Play("PmP");
        Play("PP");
        Assert.Equal("3done 0", Progress());
        Play("fFf");
        Assert.Equal("3done 2done 0", Progress());
        Play("pp");
        Play("pp");
        Assert.Equal("3done 2done 4done", Progress());
    }

    [Fact]
    public void Recorder_OneRunConditionsNeedTheAmountInASingleRun()
    {
        Recorder((C.ScoreNoPerfect, 3), (C.Score1Play, 3), (C.ScoreJust, 2));
        // A perfect turn spoils the no-perfect score, while a plain turn (m) does not.
        Play("ppPppp");
        Assert.Equal("0", Progress());
        Play("mppp");
        // Two runs of 2 posts do not add up for the one-run score of 3.
        Play("pp");
        Play("pp");
        Assert.Equal("3done 0", Progress());
        // The first ppp completes the one-run score. The second scores 3, not exactly 2, so
        // ScoreJust stays 0 until the pp run.
        Play("ppp");
        Play("ppp");
        Assert.Equal("3done 3done 0", Progress());
        Play("pp");
        Assert.Equal("3done 3done 1done", Progress());
    }

    [Fact]
    public void Recorder_CoinsCountEachRoundAfterAContinueAndTheVideoBonusOnce()
    {
        Recorder((C.Coin, 25));
        // Out of fever each post pays the level's 5 coins, so two posts are 10.
        var level = new LevelData { Coin = 5, FeverCoinRate = 1 };
        _Stage.SetGameStatus(GameStatus.Game);
        _Stage.AddCoinPost(level);
        _Stage.AddCoinPost(level);
        _Stage.SetGameStatus(GameStatus.Gameover);
        Assert.Equal("10", Progress());
        // After the continue the new round's single post adds 5, giving 15, and the first 10 are
        // not counted twice.
        _Stage.SetGameStatus(GameStatus.Continue);
        _Stage.SetGameStatus(GameStatus.Game);
        _Stage.AddCoinPost(level);
        _Stage.SetGameStatus(GameStatus.Gameover);
        Assert.Equal("15", Progress());
        _Stage.AddCoinAds();
        Assert.Equal("25done", Progress());
    }

    [Fact]
    public void AddCoin_SavesOnlyTheWholeCoinsOfTheRunTotal()
    {
        Managers();
        var run = new List<float>();
        _Stage.OnCoinStream().Subscribe(run.Add);
        // In fever each post pays 1 × 1.6. The run goes 1.6 → 3.2 → 4.2, then the ad doubles it to
        // 8.4, and the save holds the whole coins 1, 3, 4 and 8.
        var level = new LevelData { Coin = 1, FeverCoinRate = 1.6f };
        _Stage.SetFever(true);
        _Stage.AddCoinPost(level);
        Assert.Equal(1, _Save.Coin);
        _Stage.AddCoinPost(level);
        Assert.Equal(3, _Save.Coin);
        _Stage.SetFever(false);
        _Stage.AddCoinPost(level);
        Assert.Equal(4, _Save.Coin);
        _Stage.AddCoinAds();
        Assert.Equal(8, _Save.Coin);
        Assert.Equal(8.4f, run.Last(), 3);
    }

    [Fact]
    public void Pooler_ReusesFinishedObjectsOldestFirstAndOnlyOnce()
    {
        Host.BuildPrefab("Game/Coin", () =>
        {
            var go = Build.Obj("Coin");
            // The coin prefab carries a Fever child for its _Fever field.
            go.Add<Coin>("_Fever", Build.Obj("Fever", go));
            return go;
        });
        CoinPooler pooler = null;
        T.Scene(() => pooler = Build.Obj("Pooler").Add<CoinPooler>());
        Host.Step(0);
        Coin Next() => pooler.Activate(c => new CoinInfo());

        var a = Next();
        var b = Next();
        Assert.NotSame(a, b);
        // After 0.3 s both coins have finished and are inactive.
        T.Run(0.3f);
        Assert.False(a.gameObject.activeSelf);
        Assert.False(b.gameObject.activeSelf);
        a.ForceFinish();

        // Finished coins come back in the order they were made: first a, then b.
        Assert.Same(a, Next());
        Assert.True(a.gameObject.activeSelf);
        Assert.Same(b, Next());
        // With none finished left, a third call makes a new coin, so the pooler holds three
        // children.
        var c = Next();
        Assert.NotSame(a, c);
        Assert.Equal(3, pooler.transform.childCount);
    }

    [Fact]
    public void GetTimeFromNICT_AnUnansweredAskEndsInAnErrorWhileFramesGoOn()
    {
        // A null body makes the server take the connection and never answer.
        using var server = new TimeServer(null);
        GetTimeFromNICT.Url = server.Url;
        GetTimeFromNICT time = null;
        T.Scene(() => time = Build.Obj("Time").Add<GetTimeFromNICT>());
        GetTimeFromNICT.DateTime answer = null;
        time.OnStream().Subscribe(x => answer = x);
        var frames = Time.frameCount;
        var end = System.DateTime.UtcNow.AddSeconds(10);
        while (answer == null && System.DateTime.UtcNow < end)
        {
            Host.Step(1 / 60f);
            System.Threading.Thread.Sleep(10);
        }
        Assert.Equal(GetTimeFromNICT.WWWStatus.Error, answer?.Status);
        // More than 100 frames passed before the error, so the wait did not stop the frames.
        Assert.True(Time.frameCount - frames > 100);
    }
}
