/*
 * Drives a status loop on StreamStatus. Init moves to Game one frame later, Game hands Timer.Set a
 * callback to emit Gameover after 5 seconds, and Gameover only logs. The first Init is sent on the
 * frame after Start, once all three subscriptions are in place.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityGame.Core;
using UniRx;
using UnityGame.Utility;
using UnityGame.App.Game.Define;


namespace UnityGame.App.Manager
{
    /// <summary>
    /// ゲーム全体の管理
    /// </summary>
    [DisallowMultipleComponent]
    public class GameController : Singleton<GameController>
    {
        public Subject<GameStatus> StreamStatus { get; } = new Subject<GameStatus>();

        private void Start()
        {
            //  Init
            StreamStatus.Where(s => s == GameStatus.Init).DelayFrame(1).Subscribe(_ =>
            {
                Debug.Log("GameStatus init");
                StreamStatus.OnNext(GameStatus.Game);
            });

            //  Play
            StreamStatus.Where(s => s == GameStatus.Game).Subscribe(_ =>
            {
                Debug.Log("GameStatus Play");
                Timer.Set(this.gameObject, 5f, () =>
                {
                    StreamStatus.OnNext(GameStatus.Gameover);
                });
            });

            //  GameOver
            StreamStatus.Where(s => s == GameStatus.Gameover).Subscribe(_ =>
            {
                Debug.Log("GameStatus GameOver");
            });

            // Emitting on the next frame rather than directly makes sure the Init subscription
            // above already exists, since a Subject does not replay earlier values.
            Observable.NextFrame().Subscribe(_ => StreamStatus.OnNext(GameStatus.Init));
        }
    }
}
