/*
 * Title screen: opens when the stage reports GameStatus.Init and closes into gameplay. All four
 * buttons push their action through one shared Subject throttled to 0.1 s. Clicks on any buttons
 * within that window therefore run only the first. Closing plays the start sound and the IsEnd
 * animation trigger. Then, 0.3 s after close, it switches the stage to GameStatus.Game.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityGame.App.Game;
using UnityGame.App.Game.Define;
using UnityGame.App.Manager;
using static UnityGame.App.Game.Player.Tutorial;
using UnityGame.App.Scene;
using UnityGame.Core;
using UnityGame.Core.UI;
using UnityGame.Utility;
using UnityEngine.Events;

namespace UnityGame.App.Presenter
{
    public class Top : UIBase
    {
        // Inspector -

        [SerializeField]
        private Button _BtnStart = null;

        [SerializeField]
        private Button _BtnAchievement = null;

        [SerializeField]
        private Button _BtnSkin = null;

        [SerializeField]
        private Button _BtnRanking = null;

        // Function -

        private void Start()
        {
            // Event -

            var stage = GameObject.FindWithTag("Game/Stage")?.GetComponent<Stage>();

            stage.OnGameStatusStream().Where(x => x == GameStatus.Init).Subscribe(_ =>
            {
                Open();
            });

            // Because the throttle is shared, Start followed quickly by Skin runs only Start.
            var stream = new Subject<UnityAction>();
            stream.ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Subscribe(x => { 
                x?.Invoke();
            });

            _BtnStart.OnClickAsObservable().Subscribe(_ =>
            {
                stream.OnNext(() =>
                {
                    Close();
                });
            });

            _BtnAchievement.OnClickAsObservable().Subscribe(_ =>
            {
                stream.OnNext(() =>
                {
                    SceneManager.Instance.Change(nameof(Achievement));
                });
            });

            _BtnSkin.OnClickAsObservable().Subscribe(_ =>
            {
                stream.OnNext(() =>
                {
                    SceneManager.Instance.Change(nameof(Skin));
                });
            });

            _BtnRanking.OnClickAsObservable().Subscribe(_ =>
            {
                stream.OnNext(() =>
                {
                    // Only the ranking action plays the decide sound here, because it stays on
                    // this screen.
                    RankingGPG.Show();
                    PlaySeDecide();
                });
            });

            // Close

            OnClose().Delay(TimeSpan.FromSeconds(0.3f)).Subscribe(_ =>
            {
                // Leaves 0.3 s between the close and the switch to play.
                stage.SetGameStatus(GameStatus.Game);
            });

            // Two separate pre-close subscriptions: the start sound, and the IsEnd trigger on the
            // child Animator.
            OnPreClose().Subscribe(_ =>
            {
                SoundManager.Instance?.PlaySe(SoundManager.Se.Start);
            });

            OnPreClose().Subscribe(_ =>
            {
                GetComponentInChildren<Animator>().SetTrigger("IsEnd");
            });
        }
    }
}
