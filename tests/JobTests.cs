/*
 * Drives the whole game through RunnerTest's helpers and judges each job by the log, the save, the
 * loaded scenes and the live objects. Most tests Boot, Seed and Play, then act with At, Drive,
 * Until or taps. A second Boot on the same folder checks what the save kept. StageQueueTests
 * instead builds only the stage, its poolers and a save manager by hand to check the order in
 * which road sections are laid.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Example;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App;
using UnityGame.App.Game;
using UnityGame.App.Game.Define;
using UnityGame.App.Game.Player;
using UnityGame.App.Game.Pooler;
using UnityGame.App.Manager;
using UnityGame.App.Presenter;
using UnityGame.Core.UI;
using UnityGame.Data;
using Xunit;
using Scenes = UnityEngine.SceneManagement.SceneManager;
using Object = UnityEngine.Object;

// The jobs of the Game scene, run as the example runs them: Runner.Boot loads Init on the test's
// save folder, frames go at the fixed step, input and taps go through Runner.Do. Times in a run
// are counted in frames from the one in which the stage enters Game.
public class JobTests : RunnerTest
{
    [Fact]
    public void StartUp_InitStartsTheSdksAsksForNotificationsAndLoadsGameWithItsSaveAndManagers()
    {
        Boot();
        Assert.False(Debug.unityLogger.logEnabled);
        var calls = new[] { "[Igaworks] InitPlugin", "[Igaworks] startApplication", "[Igaworks] startSession", "[Tenjin] Connect", "[Plugins] PermitNotification" };
        // The expected calls are sorted by where each first appears and absent ones are dropped.
        // The result equals the list only if all five are logged, in this order.
        Assert.Equal(calls, calls.OrderBy(x => Log.IndexOf(x)).Where(x => Log.Contains(x)));
        Assert.False(Scenes.GetSceneByName("Init").isLoaded);
        Assert.True(Scenes.GetSceneByName("Game").isLoaded);
        Assert.NotEmpty(Save.Game.Guid);
        Assert.Equal(1, Said("stage: Init"));
        Assert.NotNull(GameController.Instance);
    }

    [Fact]
    public void TitleMenu_OpensAtStartShowsTheRankingAndStartClosesItAndBeginsPlay()
    {
        Boot();
        Seed();
        Until(() => Shown<Top>());
        _R.Do("click Ranking");
        Assert.Contains("[RankingGPG] Show", Log);
        // A fifth of a second on the title leaves the car standing. It gets speed 8 one frame
        // after Start enters the Game stage.
        _R.RunUntil(_R.Now + 0.2f);
        Assert.Equal(0f, Car.Speed);
        _R.Do("click Start");
        Until(() => Said("stage: Game (") > 0, 1);
        Assert.Equal(1, Said("popup: Top closed"));
        _R.Step();
        Assert.Equal(8f, Car.Speed);
        Assert.True(Car.transform.position.y > 0);
    }

    [Fact]
    public void Run_LaysTheRoadAheadDriftsRoundTheCurveOnHoldStraightensOnReleaseAndEndsOnAWall()
    {
        Boot();
        Seed();
        Play();
        Road[] Roads() => Stage.GetComponentsInChildren<Road>();
        var car = Car;
        At(Drifts[0], "hold");
        Assert.Equal(15, Roads().Max(x => x.RoadInfo.No));
        Until(() => Said("drift: on") > 0, 1);
        Assert.InRange(car.transform.position.y, 33f, 37f);
        At(Drifts[1], "release");
        // The car turns to near 90 degrees and, 36 frames after release, is held within a degree
        // of it.
        At(Drifts[1] + 2);
        Assert.Equal(1, Said("drift: off"));
        Assert.InRange(car.AngleDegree, 80f, 95f);
        At(Drifts[1] + 36);
        Assert.InRange(car.AngleDegree, 89f, 91f);
        Assert.Equal(1, Said("road: #0 recycled"));
        Assert.DoesNotContain(Roads(), x => x.RoadInfo.No == 0);
        // With no more input the run ends at a wall. After Gameover the car's speed is 0 and it
        // stays put for half a second.
        Until(() => Said("stage: Gameover") > 0, 3);
        Assert.Equal(0f, car.Speed);
        var at = car.transform.position;
        _R.RunUntil(_R.Now + 0.5f);
        Assert.Equal(at, car.transform.position);
    }

    [Fact]
    public void Posting_CountsTheScorePaysCoinsSavesAndPostsANewBestAndMarksItNextRun()
    {
        Boot();
        Seed();
        Play();
        var score = 0;
        Stage.OnPostStream().Subscribe(x => score = x);
        // Frames 180 and 240 bracket the first post: the score becomes 1, one coin is saved, and
        // three Coin objects remain in the scene.
        At(180);
        Assert.Equal(0, score);
        At(240);
        Assert.Equal(1, score);
        Assert.Equal(1, Save.Coin);
        Assert.Equal(3, Object.FindObjectsOfType<Coin>().Length);
        Until(() => Said("stage: Gameover") > 0, 3);
        Assert.Contains("[RankingGPG] PostScore 1", Log);
        // A second Boot reads the same save folder, so the first run's best score and coins come
        // back.
        Boot();
        Assert.Equal(1, Save.Score);
        Assert.Equal(1, Save.Coin);
        _R.RunUntil(_R.Now + 1.2f);
        // After 1.2 s the HighScore marker stands at the parent of post #0's score text; both are
        // read through private fields.
        var post = Stage.GetComponentsInChildren<Post>().Single(x => x.PostInfo.No == 0);
        var marker = T.Get<GameObject>(Find<HighScore>(), "_Marker");
        Assert.True(marker.activeInHierarchy);
        Assert.Equal(T.Get<TextMesh>(post, "_ScoreText").transform.parent.position, marker.transform.position);
    }

    [Fact]
    public void PerfectTurns_ShowTheComboAndThreeInARowStartAFeverThatPaysAtTheFeverRate()
    {
        Boot();
        Seed();
        Play();
        var coins = new List<float>();
        Stage.OnCoinStream().Subscribe(coins.Add);
        Drive(3);
        At(Drifts[5] + 2);
        Assert.Equal(3, Said("turn: perfect"));
        // Keeps the text after "combo: " in the HUD's Perfect lines; the third perfect turn is the
        // one that starts the fever.
        Assert.Equal(new[] { "Perfect x1", "Perfect x2", "Fever! Perfect x3" }, _R.Lines.Where(x => x.Contains("hud combo: ") && x.Contains("Perfect")).Select(x => x.Split("combo: ")[1]));
        Assert.Equal(1, Said("fever: on"));
        var effect = Car.transform.Find("PerfectEffect");
        Assert.True(effect.gameObject.activeSelf);
        Assert.True(effect.GetComponentInChildren<ParticleSystem>().isPlaying);
        var paid = coins.Count;
        At(640);
        // The first coin value given after frame Drifts[5] + 2 exceeds the last earlier one by 2.
        // This needs paid ≥ 1 for coins[paid - 1] to exist.
        Assert.Equal(2f, coins[paid] - coins[paid - 1]);
    }

    [Fact]
    public void Levelup_RaisesTheSpeedAlongTheCurveZoomsOutFadesToTheNextColourAndShowsTheEffect()
    {
        Boot();
        Seed();
        Play();
        Drive(4);
        // The presenter's private _Root is the level-up overlay; it is taken before the level-up
        // starts.
        var root = T.Get<GameObject>(Find<LevelupPresenter>(), "_Root");
        Until(() => Said("levelup: on") > 0, 3);
        Assert.True(root.activeSelf);
        Until(() => Said("levelup: off") > 0, 4);
        Assert.False(root.activeSelf);
        // The closing line carries the curve's numbers: speed peaks at 19.2, twice the 9.6 it
        // settles to, and the camera size at 11 before returning to 10.
        Assert.Contains("levelup: off (peak speed 19.2, peak camera size 11.00, now speed 9.6, size 10.00, background (0.93, 0.55, 0.36))", Log);
    }

    [Fact]
    public void GameOver_ShowsTheResultContinuesOnceAfterTheVideoAndCountDoublesCoinsOnceAndStartsANewRun()
    {
        Boot();
        Seed();
        Play();
        Until(() => Shown<Continue>());
        Assert.True(Shown<ResultCommon>());
        Assert.Equal("1", Text<ResultCommon>("_TextScore"));
        Assert.Equal("1", Text<ResultCommon>("_TextHighScore"));
        _R.Do("click Gauge");
        Assert.Contains("[AdVideo] Show", Log);
        var count = T.Get<Text>(Find<ContinueCount>(), "_Text");
        var counted = new List<string>();
        // Records the count's text each time it changes while the count popup is up, until the
        // Game stage is entered a second time, which is the continue.
        Until(() =>
        {
            if (Shown<ContinueCount>() && counted.LastOrDefault() != count.text)
            {
                counted.Add(count.text);
            }
            return Said("stage: Game (") > 1;
        }, 4);
        Assert.Equal("3 2 1 0", string.Join(" ", counted).Trim());
        // The continue resumes from (-3.5, 38.5), logged once.
        Assert.Equal(1, Said("stage: Game (car at (-3.5, 38.5))"));
        Assert.True(Car.Speed > 0);
        // The resumed run ends too, and this time Result comes without the Continue popup.
        Until(() => Shown<Result>(), 4);
        Assert.False(Shown<Continue>());
        // The result shows 2 coins. After both Video taps it shows 4 and the save holds 4, so the
        // doubling was paid once.
        Assert.Equal("+2", Text<Result>("_TextGetCoin"));
        _R.Do("click Video");
        // The button's throttle runs on the wall clock: the second tap comes after it.
        _R.RealTime = true;
        _R.RunUntil(_R.Now + 0.3f);
        _R.Do("click Video");
        Assert.Equal("+4", Text<Result>("_TextGetCoin"));
        Assert.Equal(4, Save.Coin);
        var inits = Said("stage: Init");
        // Next goes back through the Init stage to the title, with the car at the origin.
        _R.Do("click Next");
        Until(() => Said("stage: Init") > inits && Shown<Top>(), 1);
        Assert.Equal(Vector3.zero, Car.transform.position);
    }

    [Fact]
    public void Tutorial_PromptsEachStepPausesTimeWhileWaitingAndSavesTheFlag()
    {
        Boot();
        Seed(tutorial: false);
        Play();
        string Prompt() => _R.Lines.Last(x => x.Contains("hud tutorial: ")).Split(": ")[1];
        Until(() => Prompt() == "Tap and hold", 6);
        // One frame after the first prompt, time is stopped: timeScale is 0 and the car stays put
        // for half a second.
        _R.Step();
        var at = Car.transform.position;
        _R.RunUntil(_R.Now + 0.5f);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(at, Car.transform.position);
        _R.Do("hold");
        _R.RunUntil(_R.Now + 0.3f);
        Assert.Equal(1f, Time.timeScale);
        _R.Do("release");
        _R.Step();
        // Letting go too early brings the second prompt and stops time again.
        Assert.Equal("Keep holding", Prompt());
        Assert.Equal(0f, Time.timeScale);
        _R.Do("hold");
        Until(() => Prompt() == "Release now!", 2);
        _R.RunUntil(_R.Now + 0.2f);
        Assert.Equal(0f, Time.timeScale);
        _R.Do("release");
        _R.Step();
        Assert.Equal("Completed!", Prompt());
        Assert.Equal(1f, Time.timeScale);
        // The next post's coins save the flag.
        Until(() => Said("coins: total 2") > 0, 3);
        // A new Boot on the same folder shows the tutorial flag was saved.
        Boot();
        Assert.True(Save.Config.IsTutorial);
    }

    [Fact]
    public void CoinDisplay_TheHudCountRisesWithATweenAsCoinsFlyToItsIcon()
    {
        Boot();
        // With no Seed, this boot opens the login bonus popup; its claim button is awaited before
        // tapping.
        Until(() => Said("popup: Loginbonus opened") > 0, 5);
        Until(() => _R.Screen().Any(x => x.EndsWith("ButtonClaim: button")), 1);
        var hud = Find<CoinPresenter>().GetComponent<Text>();
        var icon = GameObject.FindWithTag("Hud/Coin").transform;
        var fly = GameObject.FindWithTag("UI/Coin").transform;
        // The claim saves all 10 coins at once and puts 10 flying coins under the object tagged
        // UI/Coin.
        _R.Do("click ButtonClaim");
        Assert.Equal(10, Save.Coin);
        Assert.Equal(10, fly.childCount);
        var last = new Dictionary<Transform, Vector3>();
        var shown = new List<string>();
        var scale = 1f;
        // Each frame this records every flying coin's latest position, each new HUD text and the
        // icon's largest x scale. It stops once all coins are gone and the HUD reads 10.
        Until(() =>
        {
            foreach (Transform x in fly)
            {
                last[x] = x.position;
            }
            if (shown.LastOrDefault() != hud.text)
            {
                shown.Add(hud.text);
            }
            scale = Mathf.Max(scale, icon.localScale.x);
            return fly.childCount == 0 && hud.text == "10";
        }, 2);
        // The HUD starts at 0 and shows more than three texts, so it counted up rather than
        // jumping. The icon swelled past 1.1, and each coin was last seen within 1 unit of the
        // icon.
        Assert.Equal("0", shown[0]);
        Assert.True(shown.Count > 3, string.Join(" ", shown));
        Assert.True(scale > 1.1f);
        Assert.All(last.Values, x => Assert.True(Vector2.Distance(x, icon.position) < 1));
    }

    [Fact]
    public void SaveData_IsWrittenAtBootAsAesJsonWithAGuidThatTheNextBootKeeps()
    {
        Boot();
        var guid = Save.Game.Guid;
        var file = File.ReadAllBytes(Path.Combine(_Dir, "save.dat"));
        // The Guid must not appear in the file read as UTF-8 text; it shows only after decryption.
        Assert.DoesNotContain(guid, Encoding.UTF8.GetString(file));
        // Aes.Create defaults to CBC with PKCS7 padding, so the save must be written with those
        // settings and this key and IV for the decrypt to succeed.
        using (var aes = Aes.Create())
        {
            aes.Key = Encoding.UTF8.GetBytes("AES_KEY_HERE_16C");
            aes.IV = Encoding.UTF8.GetBytes("AES_IV_HERE_16CH");
            var json = Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(file, 0, file.Length));
            Assert.Contains("\"Guid\":\"" + guid + "\"", json);
            Assert.Contains("\"IsFirstBoot\":false", json);
        }
        Boot();
        Assert.Equal(guid, Save.Game.Guid);
    }

    [Fact]
    public void AnalyticsAndAds_FirstBootEventOnceBannerInGameAndInterstitialOnTheResult()
    {
        Boot();
        Assert.Contains("[Adbrix] SendFirstTime Start_up", Log);
        Assert.Contains("[AdBanner] Show", Log);
        // Log is marked here so the check below sees only what Seed adds: no second first-time
        // event.
        var mark = Log.Length;
        Seed();
        Assert.DoesNotContain("SendFirstTime", Log.Substring(mark));
        Play();
        // No interstitial shows during play; one shows once Result opens after the continue is
        // skipped.
        Assert.DoesNotContain("[AdInterstitial] Show", Log);
        Until(() => Shown<Continue>());
        _R.Do("click Skip");
        Until(() => Said("popup: Result opened") > 0, 1);
        Assert.Contains("[AdInterstitial] Show", Log);
    }
}

// Stage's queue on a small set-up: the example's road prefabs and the shipped sections, with
// levels made here (no player drives, so each SetRoadNo asks for one more section).
public class StageQueueTests : HostTest
{
    static PhaseData Ph(Phase phase, string s, int id) => new PhaseData { Phase = phase, String = s, ID = id };

    [Fact]
    public void Stage_QueuesTheTutorialFirstThenFrontsThenASecondAndALevelupRoadThatSwitchesOnAWidthChange()
    {
        Prefabs.Register();
        var levels = ScriptableObject.CreateInstance<DataLevel>();
        // The tutorial's section is one of eight fronts, so a random pick would seldom be it.
        var fronts = Enumerable.Repeat(Ph(Phase.Front, "c", 1), 7).Append(Ph(Phase.Front, "a", 7)).ToList();
        // Level 1 has two normal-width fronts and a second. Level 2 is narrow, which is the width
        // change the LevelupSwitch road marks.
        levels.Levels = new List<LevelData>
        {
            new LevelData { Lv = 1, PhaseFrontNum = 2, Width = RoadWidth.Normal, PhaseFront = fronts, PhaseSecond = new List<PhaseData> { Ph(Phase.Second, "b", 1) } },
            new LevelData { Lv = 2, PhaseFrontNum = 1, Width = RoadWidth.Narrow, PhaseFront = new List<PhaseData> { Ph(Phase.Front, "c", 1) }, PhaseSecond = new List<PhaseData> { Ph(Phase.Second, "d", 1) } },
        };
        Stage stage = null;
        T.Scene(() =>
        {
            Build.Obj("Save").Add<SaveManager>();
            Build.Obj("Player", tag: "Player");
            stage = Build.Obj("Stage", tag: "Game/Stage").Add<Stage>("_DataLevel", levels, "_DataStage", Build.Data<DataStage>("Stage"), "_DataStageFixed", Build.Data<DataStage>("StageFixed"),
                "_DataBgObject", Build.Data<DataBgObject>("BgObject"), "_DataBgObjectFixed", Build.Data<DataBgObject>("BgObjectFixed"));
            Build.Obj("P", tag: "Pooler/RoadStraight").Add<RoadStraightPooler>();
            Build.Obj("P", tag: "Pooler/RoadCurveL").Add<RoadCurveLPooler>();
            Build.Obj("P", tag: "Pooler/RoadCurveS").Add<RoadCurveSPooler>();
            Build.Obj("P", tag: "Pooler/RoadCurvePoint").Add<RoadCurvePointPooler>();
            Build.Obj("P", tag: "Pooler/RoadLevelup").Add<RoadLevelupPooler>();
            Build.Obj("P", tag: "Pooler/Post").Add<PostPooler>();
            Build.Obj("P", tag: "Pooler/BgObject").Add<BgObjectPooler>();
            Build.Obj("P", tag: "Pooler/Coin").Add<CoinPooler>();
        });
        Host.Step(0);
        // Start has queued the first section; the tutorial is done before the next level's.
        SaveManager.Instance.Config.IsTutorial = true;
        // Four asks queue four more sections, and the 400 frames give the stage time to lay them.
        for (var i = 0; i < 4; i++)
        {
            stage.SetRoadNo(100);
        }
        T.Steps(400);

        var roads = stage.GetComponentsInChildren<Road>().Select(x => x.RoadInfo).OrderBy(x => x.No).ToList();
        string Section(RoadInfo x) => x.Level.Lv + " " + (x.Phase == null ? x.Road.SubType.ToString() : x.Phase.Phase + " " + x.Phase.String + x.Phase.ID);
        // Labels the first road and each road whose Level differs from the previous road's, giving
        // one label per run of roads sharing a Level.
        var sections = roads.Where((x, i) => i == 0 || x.Level != roads[i - 1].Level).Select(Section).ToList();
        Assert.Equal("1 Front a7", sections[1]);
        // The second front is a random pick among eight, so only its "1 Front" prefix is compared.
        sections[2] = sections[2].Substring(0, 7);
        Assert.Equal(new[] { "0 None", "1 Front a7", "1 Front", "1 Second b1", "2 LevelupSwitch", "2 Front c1", "2 Second d1", "2 Levelup" }, sections);
        var lvup = roads.First(x => x.Road.SubType == RoadSubType.LevelupSwitch);
        // The LevelupSwitch road and the road after it stand 43.4 units apart, compared to three
        // decimal places.
        Assert.Equal(43.4f, Vector2.Distance(lvup.Object.transform.position, roads[roads.IndexOf(lvup) + 1].Object.transform.position), 3);
    }
}
