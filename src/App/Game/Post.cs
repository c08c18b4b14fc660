/*
 * Implements a pooled mailbox that the player posts into by entering it from below. Activate
 * places it from PostInfo and resets its visuals. Start wires reactive subscriptions to the Stage
 * and the player. While the game status is Game and the post is still active, each change in the
 * player's position is tested, and a hit flies the paper into the body, then awards and spawns
 * coins and plays effects and sounds. A reset status, or the player moving far past the post, runs
 * the shared finish action, which deactivates the post and signals the finish stream.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using UnityGame.Core;
using UnityGame.Utility;
using UnityGame.App.Manager;
using UnityGame.App.Game.Effect;

namespace UnityGame.App.Game
{
    public class Post : MonoBehaviour, IPoolObject<PostInfo>
    {
        #region Define

        /// <summary>
        /// Compared squared against the player's offset, so the player must be within 4 units (16
        /// squared).
        /// </summary>
        private const float Range = 4.0f;
        private const float FlySec = 0.3f;
        /// <summary>
        /// Player distance beyond which a post three or more numbers behind the current one is
        /// finished.
        /// </summary>
        private const float DissapearRange = 8.0f;

        #endregion

        #region Field

        [SerializeField] private GameObject _Paper;
        [SerializeField] private GameObject _PostBody;
        [SerializeField] private TextMesh _ScoreText;
        [SerializeField] private Sprite _SpritePostIn;

        /// <summary>
        /// Activate sets this, and the first entry or a finish clears it, so each activation can be
        /// posted into at most once.
        /// </summary>
        private bool _IsActive = false;
        private Subject<Unit> _FinishStream;
        private List<IDisposable> _DisposeList = new List<IDisposable>();
        private Sprite _DefaultSprite;
        private GameObject _Effect;

        #endregion

        #region Accessor

        public PostInfo PostInfo { get; private set; }

        #endregion

        #region UnityMethod

        void Awake()
        {
            // Cached so that Activate can restore the idle sprite after a posting has swapped in
            // _SpritePostIn.
            _DefaultSprite = _PostBody.GetComponent<SpriteRenderer>().sprite;
            _Effect = gameObject.FindEx("Effect");
        }

        void Start()
        {
            _Paper.SetActive(false);
            var stage = GameObject.FindWithTag("Game/Stage")?.GetComponent<Stage>();
            if (stage == null)
            {
                return;
            }
            // The pass-by subscription at the end uses the player's Rigidbody2D. When the post
            // stream reaches a value x with x - 2 above this post's number (for number 5, x = 8
            // gives 6 > 5) and the player is more than 8 units away, the post finishes.
            var player = GameObject.FindWithTag("Player");
            var rigid = player?.GetComponent<Rigidbody2D>();
            var coinPooler = GameObject.FindWithTag("Pooler/Coin").GetComponent<Pooler.CoinPooler>();
            var sr = _PostBody.GetComponent<SpriteRenderer>();
            // The stage subscriptions below keep isVilid and isFever current, and the position
            // filters and the coin callback read them.
            bool isVilid = false;
            bool isFever = false;
            CoinInfo coinInfo = new CoinInfo();

            // ゲームステータスによる有効性チェック
            stage
                .OnGameStatusStream()
                .Subscribe(x => isVilid = (x == Define.GameStatus.Game));

            // 入口の判定
            player
                .transform
                .ObserveEveryValueChanged(x => x.position)
                .Where(_ => isVilid)
                .Where(_ => _IsActive)
                .Where(x => Vector2.SqrMagnitude(x - transform.position) <= Range * Range)
                .Where(x => Vector2.Dot(x - transform.position, transform.rotation * Vector3.down) >= 0.5f)
                .Subscribe(x =>
                {
                    // The offset is not normalized, so the Dot filter needs at least 0.5 units
                    // along the post's down axis. A player 2 units straight below gives 2 and
                    // passes, while one 3 units to the side gives 0 and fails. Clearing _IsActive
                    // first stops later position changes from posting again.
                    _IsActive = false;

                    // 通知
                    if (!PostInfo.IsLevelup)
                    {
                        // Only posts that are not level-ups report their number to the stage.
                        stage.DonePost(PostInfo.No);
                    }

                    _Paper.SetActive(true);
                    // The paper starts at the player's position and is turned so its up axis faces
                    // the body before it moves there over FlySec.
                    _Paper.transform.position = x;
                    var dir = (Vector2)(transform.position - _Paper.transform.position);
                    dir.Normalize();
                    _Paper.transform.rotation = Quaternion.Euler(0.0f, 0.0f, (Mathf.Rad2Deg * Mathf.Atan2(dir.y, dir.x)) - 90);
                    LeanTween.move(_Paper, transform, FlySec);

                    // The pulse is delayed by FlySec minus 0.03, which is 0.27 seconds, so its
                    // start callback runs scoring and coin release just before the paper arrives.
                    LeanTween.scale(_PostBody, Vector3.one * 1.1f, 0.05f)
                        .setLoopPingPong(1)
                        .setDelay(FlySec-0.03f)
                        .setOnStart(() =>
                        {
                            stage.AddCoinPost(this.PostInfo.Level);
                            _Paper.SetActive(false);

                            // フィーバー中は個数を増やす
                            int count = isFever ? 6 : 3;
                            // Fever releases six coins instead of three. Every coin gets the same
                            // CoinInfo created in Start, with IsFever rewritten to the current
                            // fever state.
                            for (int i = 0; i < count; i++)
                            {
                                coinPooler.Activate(
                                    comp =>
                                    {
                                        comp.transform.SetParent(null);
                                        comp.transform.position = this.transform.position;
                                        coinInfo.IsFever = isFever;

                                        return coinInfo;
                                    });
                            }



                            // 投函エフェクト再生
                            sr.sprite = _SpritePostIn;
                            _Effect.SetActive(true);
                            GetComponentsInChildren<IPost>(true).ToList().ForEach(y => y.StartEffect(isFever));

                            // スコアを拡大
                            LeanTween.scale(_ScoreText.transform.parent.gameObject, Vector3.one * 1.3f, 0.05f)
                                .setLoopPingPong(1);
                            // Full alpha replaces the dimmed alpha that Activate gave the score.
                            _ScoreText.SetColorA(1.0f);

                            // 投函SE
                            SoundManager.Instance?.PlaySe(SoundManager.Se.Posting);
                            SoundManager.Instance?.PlaySe(SoundManager.Se.Coin);
                        })
                        ;
                });

            // フィーバー監視
            stage
                .OnFeverStream()
                .Subscribe(x => isFever = x);

            // 終了処理
            var finished = new UnityAction(() =>
            {
                // Both the reset and the pass-by subscriptions share this action. The finish
                // subject exists only after OnFinishStream has been called, and until then nothing
                // is emitted.
                _IsActive = false;
                _Paper.SetActive(false);
                _FinishStream?.OnNext(Unit.Default);
            });

            // リセット監視
            stage
                .OnGameStatusStream()
                .Where(x => x == Define.GameStatus.Reset)
                .Subscribe(_ => finished());

            // 先へ進んだ時の消失
            stage
                .OnPostStream()
                .Where(x => x - 2 > PostInfo.No)
                .Where(x => Vector2.SqrMagnitude(rigid.position - (Vector2)transform.position) > (DissapearRange * DissapearRange))
                .Subscribe(_ => finished());
        }

        #endregion

        #region IPoolObject

        void IPoolObject<PostInfo>.Activate(PostInfo info)
        {
            _DisposeList.ForEach(x => x.Dispose());
            _DisposeList.Clear();

            this.PostInfo = info;
            // Post.Pos and Post.Rot are offsets local to the segment; they are rotated by
            // info.Quat and added to info.Pos to give the world placement.
            this.transform.position = info.Pos + (info.Quat * info.Post.Pos);
            this.transform.rotation = info.Quat * info.Post.Rot;
            _IsActive = true;
            _Paper.SetActive(false);
            _PostBody.GetComponent<SpriteRenderer>().sprite = _DefaultSprite;
            _ScoreText.transform.parent.gameObject.SetActive(true);
            _Effect.SetActive(false);

            // すでにスコア判定からスルーしているので、壁判定のみ
            if (info.IsLevelup)
            {
                _ScoreText.gameObject.SetActive(false);
            }
            else
            {
                _ScoreText.gameObject.SetActive(true);
                // Shows the zero-based number as one-based, so No 0 reads 1.
                _ScoreText.text = string.Format("{0}", info.No + 1);
                if (info.Level != null)
                {
                    _ScoreText.color = info.Level.BgColor;
                }
                // Alpha 0.3, the value of FlySec, keeps the score dimmed until a posting raises it
                // to 1.
                _ScoreText.SetColorA(Post.FlySec);

                _ScoreText.transform.parent.position = info.Pos + (info.Quat * (Vector3)info.Post.ScorePos);
                // The inverse of the post's rotation cancels it, so the label keeps its world
                // orientation whatever the post's angle.
                _ScoreText.transform.parent.localRotation = Quaternion.Inverse(transform.rotation);
				// The high-score marker, when present, receives the same number and the label's
				// position.
				GameObject.FindWithTag("Game/HighScore")?.GetComponent<HighScore>()?.Set(info.No + 1, _ScoreText.transform.parent.position);
            }
        }

        IObservable<Unit> IPoolObject<PostInfo>.OnFinishStream()
        {
            // Created on the first request and reused afterwards, so every later caller shares one
            // subject.
            return _FinishStream ?? (_FinishStream = new Subject<Unit>());
        }

        #endregion
    }
}
