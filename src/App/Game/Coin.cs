using System;
using UniRx;
using UnityEngine;
using UnityGame.Utility;

namespace UnityGame.App.Game
{
    /// <summary>
    /// Pooled coin thrown out of a mailbox: it pops out to a random side, flies to the player and
    /// finishes there.
    /// </summary>
    public class Coin : MonoBehaviour, IPoolObject<CoinInfo>
    {
        #region Define

        private const float PopRange = 1.5f;
        private const float PopSec = 0.2f;
        private const float FlySec = 0.3f;

        #endregion

        #region Field

        /// <summary>
        /// Shown only for coins paid during fever.
        /// </summary>
        [SerializeField] private GameObject _Fever;

        private Subject<Unit> _FinishStream;

        #endregion

        #region UnityMethod

        void Start()
        {
            // A reset takes back coins still in the air.
            GameObject.FindWithTag("Game/Stage")?.GetComponent<Stage>()?
                .OnGameStatusStream()
                .Where(x => x == Define.GameStatus.Reset)
                .Subscribe(_ => ForceFinish());
        }

        #endregion

        /// <summary>
        /// Stops the flight and hands the coin back to the pool at once.
        /// </summary>
        public void ForceFinish()
        {
            LeanTween.cancel(gameObject);
            _FinishStream?.OnNext(Unit.Default);
        }

        #region IPoolObject

        /// <summary>
        /// Starts from wherever the caller put the coin.
        /// </summary>
        void IPoolObject<CoinInfo>.Activate(CoinInfo info)
        {
            _Fever.SetActive(info.IsFever);

            var player = GameObject.FindWithTag("Player");
            var dir = Quaternion.Euler(0.0f, 0.0f, UnityEngine.Random.Range(0.0f, 360.0f)) * Vector3.up;
            LeanTween.move(gameObject, transform.position + dir * PopRange, PopSec)
                .setEaseOutSine()
                .setOnComplete(() =>
                {
                    if (player == null)
                    {
                        ForceFinish();
                        return;
                    }
                    LeanTween.move(gameObject, player.transform, FlySec)
                        .setOnComplete(ForceFinish);
                });
        }

        IObservable<Unit> IPoolObject<CoinInfo>.OnFinishStream()
        {
            return _FinishStream ?? (_FinishStream = new Subject<Unit>());
        }

        #endregion
    }
}
