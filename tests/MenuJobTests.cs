/*
 * Each test boots through RunnerTest and sets the save directly where it needs a given state. It
 * then taps through the menus and checks the save, the screen lines and the log. Tap, Open and
 * Until pace the steps. List and Sent turn screen lines and analytics lines into strings that can
 * be compared whole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App.Game;
using UnityGame.App.Game.Define;
using UnityGame.App.Manager;
using UnityGame.App.Presenter;
using UnityGame.Data;
using Xunit;
using Scenes = UnityEngine.SceneManagement.SceneManager;

// The jobs around play, run as the example runs them (see RunnerTest): the title menu's
// buttons, the Achievement and Skin scenes over Game, the Game scene's popups and the
// Promotion start. Menus run paced to the wall clock, as the program runs them until play.
public class MenuJobTests : RunnerTest
{
    // Waits a little, as a player would between taps, then taps.
    void Tap(string button, float wait = 0.2f)
    {
        _R.RunUntil(_R.Now + wait);
        _R.Do("click " + button);
    }

    // A later start with the title menu open.
    void Title()
    {
        Seed();
        Until(() => Shown<Top>());
    }

    void Open(string scene)
    {
        // Counting before the click lets Open wait for a new Showed line even if the scene was
        // shown earlier.
        var shown = Said("scene event: Showed " + scene);
        _R.Do("click " + scene);
        Until(() => Said("scene event: Showed " + scene) > shown, 2);
    }

    // The screen's lines for the items of a list, the paths up to each item cut off: "a|b|...".
    string List(string under = "/Content/") => string.Join("|", _R.Screen().Where(x => x.Contains(under))
        .Select(x => x.Substring(x.LastIndexOf("(Clone)") + 7).TrimStart('/')));

    // What went to the analytics since the mark: "[Adbrix] <call>..." lines, the call cut off.
    string[] Sent(string call, int mark = 0) => Log.Substring(mark).Split('\n').Where(x => x.StartsWith("[Adbrix] " + call)).Select(x => x.Substring(9 + call.Length).Trim()).ToArray();

    [Fact]
    public void Achievements_ARunCountsForTheOneInProgressTheListShowsProgressAndPaysClaimsAndSkipsCostMoreEachTime()
    {
        Boot();
        // The save starts with #1 complete and #2 at 2 of 3. One driven turn brings #2 to 3 (Done)
        // and opens #3.
        Save.Game.Acievements.Clear();
        Save.Game.Acievements.Add(new SaveManager.AchievementData { ID = 1, Status = AchievementStatus.Complete, Count = 3 });
        Save.Game.Acievements.Add(new SaveManager.AchievementData { ID = 2, Status = AchievementStatus.InProgress, Count = 2 });
        Save.Coin = 20;
        Seed();
        Play();
        Drive(1);
        Until(() => Said("stage: Gameover") > 0, 4);
        Assert.Equal(1, Said("achievements: #1 Complete 3, #2 Done 3, #3 InProgress 0"));

        // After a restart the badge is on because #2 waits to be claimed. The list shows #2
        // claimable for +20, #3 skippable for 10 and #4 still hidden.
        Boot();
        Until(() => Shown<Top>());
        var badge = Find<AchievementBadge>().GetComponent<Image>();
        Assert.True(badge.enabled);
        Open("Achievement");
        Assert.Contains("No: \"2\"|Condition: \"Make 3 perfect turns in total\"|Progress: \"3/3\"|Reward/Coin: \"+20\"|Claim: button|Claim/Label: \"Claim\"|"
            + "No: \"3\"|Condition: \"Collect 20 coins in total\"|Progress: \"0/20\"|Reward/Coin: \"+30\"|Skip: button|Skip/Label: \"10\"|No: \"4\"|Condition: \"???\"", List());
        var coins = Save.Coin;
        // Claim adds 20 and the first skip takes 10. #4 is then revealed with a skip price of 15,
        // and skipping it leaves 5 fewer coins than before the claim.
        Tap("Claim");
        Assert.Equal(coins + 20, Save.Coin);
        Tap("Skip");
        Assert.Equal(coins + 10, Save.Coin);
        Assert.Contains("No: \"4\"|Condition: \"Start fever 1 times in total\"|Progress: \"0/1\"|Reward/Coin: \"+40\"|Skip: button|Skip/Label: \"15\"", List());
        Tap("Skip");
        Assert.Equal(coins - 5, Save.Coin);
        // Five entries: the two completed, the two skipped and a newly opened fifth in progress.
        Assert.Equal(new[] { AchievementStatus.Complete, AchievementStatus.Complete, AchievementStatus.Skipped, AchievementStatus.Skipped, AchievementStatus.InProgress },
            Save.Game.Acievements.Select(x => x.Status));
        Assert.Equal(new[] { "achieve_get2", "achieve_claim2", "achieve_skip3", "achieve_skip4" }, Sent("SendRetention "));
        // With nothing left to claim, the badge is off once the menu is left.
        Tap("Back");
        Until(() => Said("scene event: Hidden Game") > 0, 1);
        Assert.False(badge.enabled);
    }

    [Fact]
    public void Skins_ListBuySelectRandomUnlockVideoSkinAndVideoCoinsWithTheUnlockPopupAndBadge()
    {
        Boot();
        // 60 coins buy two skins at 30 each. Buy gives skin 2; UnlockRandom then gives skin 3 and,
        // with no coins left, turns non-interactable and clears the badge.
        Save.Coin = 60;
        Title();
        var badge = Find<SkinBadge>().GetComponent<Image>();
        Assert.True(badge.enabled);
        Open("Skin");
        Assert.Equal("Selected: \"Selected\"|Buy: button|Buy/Label: \"30\"|Buy: button|Buy/Label: \"30\"|Loginbonus: button|Loginbonus/Label: \"Login bonus\"|Watch: button|Watch/Label: \"0/2\"", List());
        Tap("Buy");
        Assert.Equal((30, 2), (Save.Coin, Save.Game.SkinNo));
        Until(() => Shown<SkinUnlock>(), 1);
        Tap("Ok");
        Tap("UnlockRandom", 0.3f);
        Assert.Equal((0, 3), (Save.Coin, Save.Game.SkinNo));
        Assert.False(badge.enabled);
        Assert.Contains("Skin/Canvas/UnlockRandom: button (not interactable)", _R.Screen());
        Tap("Ok");
        // A video skin needs two watches: the first only moves the counter to 1/2, and the second
        // unlocks skin 5 with its popup.
        Tap("Watch", 0.3f);
        Assert.Contains("Watch/Label: \"1/2\"", List());
        Assert.False(Shown<SkinUnlock>());
        Tap("Watch");
        Assert.Equal(5, Save.Game.SkinNo);
        Until(() => Shown<SkinUnlock>(), 1);
        Tap("Ok");
        // The coin video adds 20.
        Tap("AdsVideo", 0.3f);
        Assert.Equal(20, Save.Coin);
        // Tapping the first item selects skin 1.
        Tap("Item(Clone)");
        Assert.Equal(1, Save.Game.SkinNo);
        Assert.Equal("Selected: \"Selected\"|: button|: button|Loginbonus: button|Loginbonus/Label: \"Login bonus\"|: button", List());
        Assert.Equal(new[] { "getskin_coin1", "getskin_coin2", "getskin_video1", "getcoin_100" }, Sent("SendRetention "));
    }

    [Fact]
    public void Loginbonus_TheLastDayGivesTheLoginSkinWhileNotOwnedAndItsUnlockPopupClosesTheList()
    {
        Boot();
        // The save gets four days claimed, the last one yesterday, and the tutorial done. It is
        // then saved and booted again so the fifth day's bonus is offered.
        Save.Game.LoginbonusCount = 4;
        Save.Game.LoginbonusTicks = DateTime.Now.AddDays(-1).Ticks;
        Save.Config.IsTutorial = true;
        Save.Save();
        Boot();
        Until(() => Said("popup: Loginbonus opened") > 0, 5);
        Until(() => _R.Screen().Any(x => x.EndsWith("ButtonClaim: button")), 1);
        Assert.Contains("Day: \"Day 5\"|Amount: \"Skin\"|Check/Mark: \"✓\"", List("/DailyBonusList/"));
        var coins = Save.Coin;
        _R.Do("click ButtonClaim");
        // The fifth day gives skin 4 as owned and selected, restarts the count at 0 and pays no
        // coins.
        Assert.Equal((4, SkinStatus.Done, 0, coins), (Save.Game.SkinNo, Save.Game.Skins.Single(x => x.ID == 4).Status, Save.Game.LoginbonusCount, Save.Coin));
        Assert.Contains("[Adbrix] SendRetention getskin_daily1", Log);
        Until(() => Shown<SkinUnlock>(), 1);
        Assert.True(Shown<Loginbonus>());
        // Ok on the unlock popup also closes the login bonus list under it.
        Tap("Ok");
        _R.RunUntil(_R.Now + 0.5f);
        Assert.False(Shown<SkinUnlock>());
        Assert.False(Shown<Loginbonus>());
    }

    // Each start of the Game scene asks; only "Yes" then "Rate it" opens the store review page.
    [Fact]
    public void Review_AsksTwiceAndOnlyTheTwoPositiveAnswersOpenTheStoreReviewPage()
    {
        Boot();
        // Starts the Game scene again with Seed, answers both questions and returns what was
        // logged meanwhile.
        string Answer(string first, string then, string second)
        {
            var mark = Log.Length;
            Seed();
            Until(() => Text<MessagePopup>("_Text") == "Are you enjoying the game?", 1);
            Tap(first);
            Until(() => Text<MessagePopup>("_Text") == then, 1);
            Tap(second);
            _R.RunUntil(_R.Now + 0.5f);
            Assert.False(Shown<MessagePopup>());
            return Log.Substring(mark);
        }

        const string Rate = "Thank you!\nWould you rate the game in the store?";
        Assert.Contains("[Plugins] ShowReviewPage", Answer("Right", Rate, "Right"));
        // Both other answer paths are joined, so neither may log a review page.
        Assert.DoesNotContain("ShowReviewPage", Answer("Right", Rate, "Left") + Answer("Left", "Thank you for telling us.\nWe will keep making the game better.", "Center"));
    }

    [Fact]
    public void SoundSwitch_TurnsBgmAndSeOffTogetherSavedAndOnAgainAfterARestart()
    {
        Boot();
        Title();
        // Four flags in one string: the sound manager's private BGM and SE switches, then the
        // saved ones.
        string Sound() => $"{T.Get<bool>(SoundManager.Instance, "_IsBgm")} {T.Get<bool>(SoundManager.Instance, "_IsSe")} {Save.Config.IsBgm} {Save.Config.IsSe}";
        Assert.Contains("Game/Canvas/Top/UI/Sound/On: \"Sound ON\"", _R.Screen());
        _R.Do("click Sound");
        Assert.Equal("False False False False", Sound());
        // Title seeds a new start, so the off state must have survived in the save.
        Title();
        Assert.Equal("False False False False", Sound());
        Assert.Contains("Game/Canvas/Top/UI/Sound/Off: \"Sound OFF\"", _R.Screen());
        _R.Do("click Sound");
        Assert.Equal("True True True True", Sound());
    }

    [Fact]
    public void Navigation_TopOpensAchievementOverGameWithFadesAndSceneEventsHidingGameUntilBack()
    {
        Boot();
        Title();
        var mark = _R.Lines.Count;
        var top = Find<Top>().gameObject;
        _R.Do("click Achievement");
        Until(() => Said("scene event: Loaded Achievement") > 0, 1);
        // The fade is the first CanvasGroup under the Achievement scene's first root.
        var fade = Scenes.GetSceneByName("Achievement").GetRootGameObjects()[0].GetComponentInChildren<CanvasGroup>();
        // The scene fades in: near 0 at load and midway at 0.25 s. The title stays visible until
        // Showed.
        Assert.True(fade.alpha < 0.1f);
        _R.RunUntil(_R.Now + 0.25f);
        Assert.InRange(fade.alpha, 0.3f, 0.7f);
        Assert.True(top.activeInHierarchy);
        Until(() => Said("scene event: Showed Achievement") > 0, 0.5f);
        Assert.False(top.activeInHierarchy);
        Assert.True(Scenes.GetSceneByName("Game").isLoaded);
        // Back shows the title at once, and the achievement scene fades out before it unloads.
        Tap("Back");
        Assert.True(top.activeInHierarchy);
        _R.RunUntil(_R.Now + 0.25f);
        Assert.InRange(fade.alpha, 0.3f, 0.7f);
        Until(() => Said("scene: Achievement unloaded") > 0, 0.5f);
        // Scene lines since the mark, each cut to the text after ": ", must come in this order.
        Assert.Equal(new[] { "PreLoad Achievement", "Achievement loaded", "Loaded Achievement", "Showed Achievement", "Hide Game", "Hidden Game", "Achievement unloaded" },
            _R.Lines.Skip(mark).Where(x => x.Contains("] scene")).Select(x => x.Split(": ")[1]));
        Assert.True(Shown<Top>());
    }

    [Fact]
    public void Analytics_APauseAfterPlaysSendsThePlayCountAndBestLevelOnceAndTheVideosAreReported()
    {
        Boot();
        Seed();
        var mark = Log.Length;
        Play();
        Until(() => Shown<Continue>());
        _R.Do("click Gauge");
        Until(() => Shown<Result>(), 8);
        // From the result screen on, frames follow the wall clock, which the Video button's
        // throttle needs.
        _R.RealTime = true;
        Tap("Video");
        Tap("Next");
        Until(() => Shown<Top>(), 2);
        // Two pauses after the play send the play count and best level once, as the sends since
        // the mark show.
        _R.Do("pause");
        _R.Do("resume");
        _R.Do("pause");
        Assert.Equal(new[] { "SendRetention continue", "SendRetention getcoin_x2", "SendFirstTime play1_max1", "SendRetention play1_max1" }, Sent("", mark));
    }

    [Fact]
    public void Promotion_ListsTheSetUpsAndPlaysThePickedLevelWithEverySkinAndNoBanner()
    {
        Boot();
        Seed();
        // Booting in promotion mode after a seeded boot lists the level set-ups, owns every skin
        // and hides the banner.
        Boot(promotion: true);
        Until(() => List("PromotionUI/").Length > 0, 1);
        Assert.Equal(": button|Label: \"Level 1\"|: button|Label: \"Level 2\"", List("PromotionUI/"));
        Assert.All(Build.Data<DataSkin>("Skin").Skins, x => Assert.Contains(Save.Game.Skins, y => y.ID == x.ID && y.Status == SkinStatus.Done));
        Assert.EndsWith("[AdBanner] Hide", Log.Split('\n').Last(x => x.StartsWith("[AdBanner]")).Trim());
        // Level 2 gets a second front section, laid after the first.
        T.Get<List<StagePromotion.SetData>>(Find<StagePromotion>(), "_SetData")[1].Level.PhaseFront.Add(new PhaseData { Phase = Phase.Front, String = "a", ID = 7 });
        Tap("Level 2");
        Until(() => Shown<Top>(), 1);
        _R.Do("click Start");
        Until(() => Said("stage: Game (") > 0, 1);
        // Once the run starts, frames return to the fixed step.
        _R.RealTime = false;
        Until(() => Said("level: 2") > 0, 5);
        Assert.Equal(0, Said("level: 1"));
        // Inactive roads are included; both of level 2's fronts, c1 and the added a7, must have
        // been laid.
        Assert.Equal(new[] { "a7", "c1" }, Stage.GetComponentsInChildren<Road>(true).Where(x => x.RoadInfo?.Phase != null).Select(x => x.RoadInfo.Phase.String + x.RoadInfo.Phase.ID).Distinct().OrderBy(x => x));
    }

    [Fact]
    public void Localisation_LabelsTitleImagePopupAndComboTextsFollowTheLanguage()
    {
        Boot();
        Seed();
        Until(() => Said("popup: MessagePopup opened") > 0);
        var screen = _R.Screen();
        // This boots in Japanese after the English boot, so both screens are compared in that
        // order.
        Boot(SystemLanguage.Japanese);
        Until(() => Said("popup: MessagePopup opened") > 1);
        screen.AddRange(_R.Screen());
        // Substring(12) cuts the "Game/Canvas/" that starts these screen lines.
        Assert.Equal(new[] { "Top/UI/Logo: image Title_en", "Top/UI/Logo: image Title_ja" }, screen.Where(x => x.Contains("image")).Select(x => x.Substring(12)));
        Assert.Equal(new[] { "\"Tap to start\"", "\"タップでスタート\"" }, screen.Where(x => x.Contains("Start/Label")).Select(x => x.Split(": ")[1]));
        Assert.Equal(new[] { "\"Are you enjoying the game?\"", "\"ゲームを楽しんでいますか？\"" }, screen.Where(x => x.Contains("UI/Message")).Select(x => x.Split(": ")[1]));
        Play();
        Drive(1);
        // The HUD combo text follows the language too.
        Until(() => Said("hud combo: パーフェクト x1") > 0, 1);
    }
}
