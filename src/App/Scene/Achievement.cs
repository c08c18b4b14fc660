/*
 * Builds the achievement list screen and keeps achievement progress in SaveManager's Acievements
 * list. Start creates one item per achievement definition, numbers the items, gives each a
 * staggered display order, and then scrolls so the in-progress achievement is in view.
 * ReleaseNextAchievement adds the next unrecorded achievement as InProgress, but only when no
 * entry is InProgress. Skipped runs the release, pushes a refresh through the lazily created
 * stream, and then animates the scroll.
 */
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App.Manager;
using UnityGame.App.Presenter;
using UnityGame.Core;
using UnityGame.Data;

namespace UnityGame.App.Scene
{
    /// <summary>
    /// 実績シーン
    /// </summary>
    public class Achievement : Base
    {
        // 実績データ
        [SerializeField] private DataAchievement _DataAchievement;

        // 戻るボタン
        [SerializeField] private Button _BtnBack;

        // アイテムプレハブ
        [SerializeField] private GameObject _PrefabItem;
        
        // コンテンツ
        [SerializeField] private Transform _Content;

        // 画面更新のストリーム
        private Subject<Unit> _RefreshStream;
        
        /// <summary>
        /// Start.
        /// </summary>
        private void Start()
        {
            // ThrottleFirst drops further clicks for 0.1 s after the first one, so a quick double
            // tap goes back only once.
            _BtnBack.OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                .Subscribe(_ =>
                {
                    SceneManager.Instance.Back();
                    SoundManager.Instance?.PlaySe(SoundManager.Se.Close);
                });

            // 実績を開いた時にスクロールする座標を調整する
            // →最初の未達成を覗いて、前に2つ表示できるくらいが見栄えしそうな幸せ
            // 未達成を探す
            var progress = SaveManager.Instance.Game.Acievements.FirstOrDefault(x => x.Status == AchievementStatus.InProgress);
            
            // 未達成から2要素前を起点とする（表示用）
            var progressStartIndex = Mathf.Max((progress != null ? _DataAchievement.Achievements.FindIndex(x => x.ID == progress.ID) : _DataAchievement.Achievements.Count) - 3, 0);

            // 実績コンテンツの作成
            _DataAchievement.Achievements.ToList().ForEach(x =>
            {
                // 生成
                var instance = Instantiate(_PrefabItem, _Content);
                
                // データ設定
                var item = instance.GetComponent<AchievementItem>();
                // No is the 1-based position in the definition list. If the in-progress
                // achievement is at index 5, progressStartIndex is 5 - 3 = 2, so item No 3 gets
                // DelayNo 1 and the items before it get 0 or less; if nothing is in progress, the
                // definition count minus 3 is used instead.
                item.No = _DataAchievement.Achievements.IndexOf(x) + 1;
                item.Data = x;

                // 遅延表示番号
                item.DelayNo = item.No - progressStartIndex;
            });
            
            // 位置を調整する
            // Observable.DelayだとダメだったのでFrameで代用
            Observable.ReturnUnit()
                .DelayFrame(1)
                .Subscribe(_ => FocusProgressItem(0.0f));

            SoundManager.Instance?.PlaySe(SoundManager.Se.Popup);
        }

        // 更新
        public IObservable<Unit> OnRefreshStream() => _RefreshStream ?? (_RefreshStream = new Subject<Unit>());

        // スキップ
        public void Skipped()
        {
            // The save is updated first, so refresh subscribers and FocusProgressItem both see the
            // newly released achievement.
            ReleaseNextAchievement(_DataAchievement);

            _RefreshStream?.OnNext(Unit.Default);

            FocusProgressItem();
        }

        /// <summary>
        /// 未達となっている実績に注目する
        /// </summary>
        private void FocusProgressItem(float sec = 0.5f)
        {
            // This reads item positions after layout, which is why Start calls it one frame after
            // creating the items.
            var items = _Content.GetComponentsInChildren<AchievementItem>().ToList();
            var area = _Content.GetComponentInParent<ScrollRect>().GetComponent<RectTransform>();
            var areaY = area.rect.size.y;
            
            // 未達(Inprogress)に注目する
            // 未達が無ければ最後に注目（相対座標を求めやすくする）
            var progress = SaveManager.Instance.Game.Acievements.FirstOrDefault(x => x.Status == AchievementStatus.InProgress);
            var item = progress != null ? items.FirstOrDefault(x => x.Data.ID == progress.ID) : items.LastOrDefault();
            var itemY = item.transform.localPosition.y;

            // This centres the target item in the viewport. An item at y -900 in a 600-high
            // viewport gives 900 - 300 = 600, and with content 2000 high the clamp keeps the value
            // within 0..1400.
            var y = Mathf.Abs(itemY) - areaY * 0.5f;
            var maxY = _Content.GetComponent<RectTransform>().rect.size.y - areaY;
            
            // 領域外を参照しないように制限する
            y = Mathf.Clamp(y, 0f, maxY);
            
            LeanTween.moveLocalY(_Content.gameObject, y, sec);
        }

        /// <summary>
        /// 次の実績を解放する
        /// </summary>
        /// <param name="dataAchievement"></param>
        public static void ReleaseNextAchievement(DataAchievement dataAchievement)
        {
            // Nothing is added when an entry is already InProgress or when every definition
            // already has a save entry; otherwise only the first definition in list order that has
            // no entry is added.
            var save = SaveManager.Instance;
            
            // 現在進行中の実績が無ければ新規で追加する
            // 進行中を1つしか持たないように制御しておかないと破綻する可能性
            if (!save.Game.Acievements.Any(x => x.Status == AchievementStatus.InProgress))
            {
                // 未達成の実績を探し保存データに追加
                foreach (var data in dataAchievement.Achievements)
                {
                    if (!save.Game.Acievements.Any(x => x.ID == data.ID))
                    {
                        // 1つ目を追加したら終了
                        save.Game.Acievements.Add(new SaveManager.AchievementData{ID = data.ID, Status = AchievementStatus.InProgress});
                        break;
                    }
                }
            }
        }
    }
}
