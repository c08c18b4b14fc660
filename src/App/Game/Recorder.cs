/*
 * Tracks per-play statistics from Stage and player streams and applies them to the in-progress
 * achievement. Start keeps counters in a nine-slot array indexed by AchievementConditions, fed by
 * the post, fever, coin and perfect-turn subscriptions. On Gameover, and again on coin updates
 * during the result state, CheckAchievement compares the array with the achievement data and
 * saves, and then reset zeroes the array. Init clears everything, including the running coin base.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using UnityGame.Data;
using UnityGame.App.Manager;
using UnityGame.App.Scene;

namespace UnityGame.App.Game
{
    public class Recorder : MonoBehaviour
    {
        [SerializeField] private DataAchievement _DataAchievement;

        void Start()
        {
            var stage = GameObject.FindWithTag("Game/Stage").GetComponent<Stage>();
            var player = GameObject.FindWithTag("Player").GetComponent<Player.Provider>();

            var isResultStream = stage.OnGameStatusStream();
            // One slot for each AchievementConditions value; the casts below index it directly.
            var count = new int[9];
            var maxComboCount = 0;
            var isScoreNoPerfect = false;
            var isFever = false;
            var isResult = false;
            // Coins from earlier plays since the last Init. The coin stream carries a running
            // total, so subtracting this base gives the current play's coins.
            var coinTotal = 0;

            ReleaseNextAchievement();

            var reset = new UnityAction(() =>
            {
                // Folds the play's coins into the base before zeroing. A coin total of 10 at the
                // end of one play makes coinTotal 10, so a total of 15 in the next play records 5.
                coinTotal += count[(int)AchievementConditions.Coin];

                Enumerable
                    .Range(0, count.Length)
                    .ToList()
                    .ForEach(y => count[y] = 0);
                maxComboCount = 0;
                isScoreNoPerfect = false;
                isFever = false;
            });

            var clear = new UnityAction(() =>
            {
                reset();
                // Init also drops the coin base, so the next play counts from the raw coin total.
                coinTotal = 0;
            });

            // ゲーム頭
            isResultStream
                .Where(x => x == Define.GameStatus.Init)
                .Subscribe(_ => clear());

            // ゲーム終了
            isResultStream
                .Where(x => x == Define.GameStatus.Gameover)
                .Subscribe(_ => {
                    // 記録チェック
                    CheckAchievement(count);

                    // Because reset folds the coins into coinTotal, a later coin update in the
                    // result state counts only the coins gained after this check.
                    reset();
                });

            // フィーバー監視
            stage.OnFeverStream()
                .Subscribe(x => isFever = x);

            // リザルト監視
            isResultStream
                .Subscribe(x => isResult = (x == Define.GameStatus.Gameover));

            // ポスト数
            stage
                .OnPostStream()
                .Subscribe(x => count[(int)AchievementConditions.ScoreJust] = x);

            // パーフェクトターン
            player
                .OnPerfectTurnStream
                .Subscribe(x =>
                {
                    // maxComboCount is the current run of perfect turns, and the slot keeps the
                    // longest run, so true, true, false, true gives 2.
                    if (x)
                    {
                        maxComboCount++;
                    }
                    else
                    {
                        maxComboCount = 0;
                    }
                    count[(int)AchievementConditions.PefectCombo] = Mathf.Max(maxComboCount, count[(int)AchievementConditions.PefectCombo]);
                });

            // フィーバー中のポスト数
            stage
                .OnPostStream()
                .Where(_ => isFever)
                .Subscribe(_ => count[(int)AchievementConditions.ScoreDuringFever]++);

            // チケット取得
            stage
                .OnCoinStream()
                .Subscribe(x => count[(int)AchievementConditions.Coin] = (int)x - coinTotal);

            // チケットリザルト
            stage
                .OnCoinStream()
                .Where(_ => isResult)
                .Subscribe(x => {
                    // During the result state, each coin update is checked on its own and then
                    // folded in, so it counts only the coins gained since the previous reset.
                    count[(int)AchievementConditions.Coin] = (int)x - coinTotal;

                    // 記録チェック
                    CheckAchievement(count);

                    reset();
                });

            // パーフェクト回数
            player
                .OnPerfectTurnStream
                .Where(x => x)
                .Subscribe(_ => count[(int)AchievementConditions.PerfectTurn]++);

            // ポスト総数
            stage
                .OnPostStream()
                .Subscribe(x => count[(int)AchievementConditions.ScoreTotal] = x);

            // ノーパーフェクトの積み重ね
            player
                .OnPerfectTurnStream
                .Where(x => x)
                .Subscribe(_ => isScoreNoPerfect = true);
            // isScoreNoPerfect turns true on the first perfect turn. After that, this slot keeps
            // the post count reached before that turn until reset.
            stage
                .OnPostStream()
                .Where(_ => !isScoreNoPerfect)
                .Subscribe(x => count[(int)AchievementConditions.ScoreNoPerfect] = x);

            // 1プレイの積み重ね
            stage
                .OnPostStream()
                .Subscribe(x => count[(int)AchievementConditions.Score1Play] = x);
            // Each true from the fever stream counts as one fever.
            stage
                .OnFeverStream()
                .Where(x => x)
                .Subscribe(_ => count[(int)AchievementConditions.FeverTotal]++);
        }

        /// <summary>
        /// 次のアチーブメントを取得
        /// </summary>
        private void ReleaseNextAchievement()
        {
            Achievement.ReleaseNextAchievement(_DataAchievement);
        }

        /// <summary>
        /// アチーブメントチェック
        /// </summary>
        private void CheckAchievement(int[] countRaw)
        {
            // Each call checks only the first in-progress achievement.
            var save = SaveManager.Instance.Game.Acievements.FirstOrDefault(x => x.Status == AchievementStatus.InProgress);
            if (save == null)
            {
                // 一周してしまった場合は、チェック不要
                return;
            }
            // When the save names an ID missing from the data, the next achievement is released
            // without any check.
            var data = _DataAchievement.Achievements.FirstOrDefault(x => x.ID == save.ID);
            if (data == null)
            {
                ReleaseNextAchievement();
                return;
            }

            var done = new UnityAction(() =>
            {
                // Reports the achievement's one-based position in the data list.
                Analytics.OnAchieveGet(_DataAchievement.Achievements.IndexOf(data) + 1);
            });

            // The achievement's type picks the counter slot, using the same indexing as Start.
            var count = countRaw[(int)data.Type];
            switch (data.Type)
            {
                // 該当するだけで良い
                case AchievementConditions.PefectCombo:
                case AchievementConditions.ScoreDuringFever:
                    // Best-of types keep the highest single-play value, capped at Amount once
                    // complete.
                    save.Count = Mathf.Max(save.Count, count);
                    if (save.Count >= data.Amount)
                    {
                        save.Count = data.Amount;
                        save.Status = AchievementStatus.Done;
                        ReleaseNextAchievement();
                        done();
                    }
                    break;

                // この1回で積み重ねる
                case AchievementConditions.Coin:
                case AchievementConditions.PerfectTurn:
                case AchievementConditions.ScoreTotal:
                case AchievementConditions.FeverTotal:
                    // Cumulative types add this play's value to the saved count. For Amount 100, a
                    // saved 90 plus 15 reaches 105, which is capped to 100 and marked Done.
                    save.Count = save.Count + count;
                    if (save.Count >= data.Amount)
                    {
                        save.Count = data.Amount;
                        save.Status = AchievementStatus.Done;
                        ReleaseNextAchievement();
                        done();
                    }
                    break;

                // 同じでなければいけない
                case AchievementConditions.ScoreJust:
                    // Completes only when the play's final post count equals Amount exactly.
                    if (count == data.Amount)
                    {
                        save.Count = 1;
                        save.Status = AchievementStatus.Done;
                        ReleaseNextAchievement();
                        done();
                    }
                    break;

                // 1回内で結果が規定を超えれば良い
                case AchievementConditions.Score1Play:
                case AchievementConditions.ScoreNoPerfect:
                    // Single-play types finish when this play alone reaches Amount; the saved
                    // count is not accumulated.
                    if (count >= data.Amount)
                    {
                        save.Count = data.Amount;
                        save.Status = AchievementStatus.Done;
                        ReleaseNextAchievement();
                        done();
                    }
                    break;
            }

            // Every call that gets past the lookups saves, whether or not an achievement finished.
            SaveManager.Instance.Save();
        }
    }
}
