/*
 * Builds one manager at a time on a bare scene with T.Scene. It drives the manager with frames,
 * timed runs or values pushed straight into its streams, then checks what it emits or logs.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Example;
using UniRx;
using UnityEngine;
using UnityGame.App.Game.Define;
using UnityGame.App.Manager;
using UnityGame.Data;
using UnityGame.Develop;
using Xunit;
using AdInterstitial = UnityGame.App.Presenter.AdInterstitial;
using Id = UnityGame.Develop.DevelopSystem.ContentId;

public class ManagerTests : HostTest
{
    [Fact]
    public void DevelopSystem_NotifiesOnlyWhenAskedAndRemovesItsObjectOnWaking()
    {
        DevelopSystem dev = null;
        T.Scene(() => dev = Build.Obj("Develop").Add<DevelopSystem>());
        var seen = new List<int>();
        using (dev.GetEventChangeValue(Id.HudOff).Subscribe(seen.Add))
        {
            // Without the third argument SetValue changes the value silently; with true it also
            // emits the new value.
            dev.SetValue(Id.HudOff, 1);
            Assert.True(dev.IsOn(Id.HudOff));
            Assert.Empty(seen);
            dev.SetValue(Id.HudOff, 0, true);
            Assert.Equal(new[] { 0 }, seen);
            Assert.False(dev.IsOn(Id.HudOff));
        }
        // Two frames later the object is gone. Unity's == reports a destroyed object as null,
        // which is why the test compares with == rather than calling Assert.Null.
        T.Steps(2);
        Assert.True(dev == null);
    }

    [Fact]
    public void GameController_GoesInitGameThenGameoverAfterFiveSeconds()
    {
        GameController gc = null;
        T.Scene(() => gc = Build.Obj("Game").Add<GameController>());
        var seen = new List<GameStatus>();
        gc.StreamStatus.Subscribe(seen.Add);
        // Six frames take the controller from Init to Game. Gameover then comes more than 4.8 s
        // and at most 5.1 s later.
        T.Steps(6);
        Assert.Equal(new[] { GameStatus.Init, GameStatus.Game }, seen);
        T.Run(4.8f);
        Assert.Equal(2, seen.Count);
        T.Run(0.3f);
        Assert.Equal(GameStatus.Gameover, seen[2]);
    }

    [Fact]
    public void IdentificationManager_CountsFromOneAndRestartsAtInit()
    {
        IdentificationManager id = null;
        T.Scene(() =>
        {
            var go = Build.Obj("Managers");
            go.Add<GameController>();
            id = go.Add<IdentificationManager>();
        });
        Host.Step(0);
        Assert.Equal(1, id.GetID());
        Assert.Equal(2, id.GetID());
        T.Steps(4);
        Assert.Equal(1, id.GetID());
    }

    [Fact]
    public void AdInterstitial_CountsGameoversAndShowsAtTheIntervalOnlyAfterTheFirstPopup()
    {
        SaveManager save = null;
        GameController gc = null;
        T.Scene(() =>
        {
            var go = Build.Obj("Managers");
            save = go.Add<SaveManager>();
            gc = go.Add<GameController>();
            go.Add<AdInterstitial>("_DataSystem", Build.Data<DataSystem>("System"));
        });
        Host.Step(0);
        // Pushes the given number of Gameover statuses into the controller's stream and counts
        // shows in the captured output. The dot in the pattern matches any character, such as the
        // bracket in "[AdInterstitial] Show".
        int Shows(int gameovers) => Regex.Matches(T.Out(() =>
        {
            for (var i = 0; i < gameovers; i++)
            {
                gc.StreamStatus.OnNext(GameStatus.Gameover);
            }
        }), "AdInterstitial. Show").Count;

        // While PopupCount is 0, gameovers are only counted. With it at 1, the fifth gameover
        // shows an ad and resets the count, and the next show needs three more, which fits an
        // interval of three.
        Assert.Equal(0, Shows(4));
        Assert.Equal(4, save.Game.Ad.InterstitialCount);
        save.Game.Ad.PopupCount = 1;
        Assert.Equal(1, Shows(1));
        Assert.Equal(0, save.Game.Ad.InterstitialCount);
        Assert.Equal(0, Shows(2));
        Assert.Equal(1, Shows(1));
    }
}
