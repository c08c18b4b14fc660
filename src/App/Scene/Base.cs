/*
 * Base class for scenes that registers the scene with SceneManager under its Unity scene name and
 * reacts to the returned event stream. On Loaded and Hide it raises the camera depth to the event
 * Priority, turns input off, and fades the canvas and sprites in or out, invoking CallbackAnim
 * when the canvas fade ends. Showed restores depth and input for the named scene and deactivates
 * the children of every other scene. A Hide for this scene reactivates those children, and Hidden
 * re-enables its input. Init is called at the end of Awake, after all subscriptions exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityGame.App.Manager;
using UnityGame.Core;

namespace UnityGame.App.Scene
{
    /// <summary>
    /// シーン基底
    /// </summary>
    public class Base : MonoBehaviour
    {
        // フェード時間
        protected const float FadeSec = .5f;

        // 受渡し用パラメータ
        protected object _Param;

        // シーンイベントストリーム
        protected IObservable<SceneParam> _Stream;

        // Hideの際に勝手にアクティブが切られたオブジェクトのキャッシュ
        private readonly List<GameObject> _ActiveObjects = new List<GameObject>();
        
        /// <summary>
        /// Awake.
        /// </summary>
        private void Awake()
        {
            // The Unity scene name is both the registration key and the filter that separates
            // events for this scene from events for others.
            var sceneName = gameObject.scene.name;

            var scene = Singleton<SceneManager>.Instance;
            var canvas = GetComponentInChildren<Canvas>();
            var cg = canvas == null ? null : canvas.GetComponent<CanvasGroup>();
            var es = GetComponentInChildren<EventSystem>();
            var camera = GetComponentInChildren<Camera>();
            // The original depth is kept so the Showed handler can restore it after Loaded or Hide
            // has raised it to the event Priority.
            var defaultDepth = camera.depth;
            
            // シーン追加
            _Stream = scene.Add(sceneName);
            
            // PreLoad
            _Stream.Where(x => x.Event == SceneEvent.PreLoad)
                .Where(_ => es)
                .Subscribe(_ =>
                {
                    // PreLoad is not filtered by name, so every registered scene with an
                    // EventSystem stops taking input when a load starts.
                    es.enabled = false;
                })
                .AddTo(this);

            // Loaded
            _Stream.Where(x => x.Event == SceneEvent.Loaded)
                .Where(x => x.Name.Equals(sceneName))
                .Subscribe(x =>
                {
                    // The incoming scene's camera takes the event Priority as its depth while it
                    // fades in; input stays off until its Showed event arrives.
                    camera.depth = x.Priority;
                    es.enabled = false;
                    _Param = x.Param;
                    
                    // キャンバスフェードイン
                    if (cg != null)
                    {
                        // Alpha is reset to 0 first and then tweened to 1 over FadeSec (0.5 s);
                        // CallbackAnim runs when the canvas fade completes, or immediately if
                        // there is no CanvasGroup.
                        cg.alpha = 0f;
                        LeanTween.alphaCanvas(cg, 1f, FadeSec)
                            .setOnComplete(() => x.CallbackAnim?.Invoke());
                    }
                    else
                    {
                        x.CallbackAnim?.Invoke();
                    }

                    // スプライトフェードイン
                    GetComponentsInChildren<SpriteRenderer>().ToList()
                        .ForEach(y =>
                        {
                            // Sprite fades run alongside the canvas fade and do not delay
                            // CallbackAnim.
                            LeanTween.alpha(y.gameObject, 1f, FadeSec);
                        });
                })
                .AddTo(this);

            // Showed - 画面作成完了を受けて深度を下げて干渉を防ぐ
            _Stream.Where(x => x.Event == SceneEvent.Showed)
                .Where(x => x.Name.Equals(sceneName))
                .Subscribe(x =>
                {
                    camera.depth = defaultDepth;
                    es.enabled = true;
                })
                .AddTo(this);
            
            // Showed - 自身以外の場合はアクティブを切る
            _Stream.Where(x => x.Event == SceneEvent.Showed)
                .Where(x => !x.Name.Equals(sceneName))
                .Subscribe(_ => SetActiveChild(false))
                .AddTo(this);
            
            // Hide - 画面削除
            _Stream.Where(x => x.Event == SceneEvent.Hide)
                .Where(x => !x.Name.Equals(sceneName))
                .Where(_ => es.enabled)
                .Subscribe(x =>
                {
                    // A Hide that names another scene means that scene is coming back. Only a
                    // scene whose input is enabled, the one in front, reacts here, and it fades
                    // out with its camera at the event Priority.
                    camera.depth = x.Priority;
                    es.enabled = false;
                    
                    // キャンバスフェード
                    if (cg != null)
                    {
                        LeanTween.alphaCanvas(cg, 0f, FadeSec)
                            .setOnComplete(() => x.CallbackAnim?.Invoke());
                    }
                    else
                    {
                        x.CallbackAnim?.Invoke();
                    }
                    
                    // スプライトフェード
                    GetComponentsInChildren<SpriteRenderer>().ToList()
                        .ForEach(y =>
                        {
                            LeanTween.alpha(y.gameObject, 0f, FadeSec);
                        });
                })
                .AddTo(this);
            
            // Hide - 対象画面
            _Stream.Where(x => x.Event == SceneEvent.Hide)
                .Where(x => x.Name.Equals(sceneName))
                .Subscribe(x =>
                {
                    // The scene named by Hide becomes visible again: it takes the new parameter
                    // and reactivates the children it turned off, but its input returns only on
                    // its Hidden event.
                    _Param = x.Param;
                    SetActiveChild(true);
                })
                .AddTo(this);
            
            // Hidden - フェード終了(If文でうざいから当クラスで勝手に終了させる)
            _Stream.Where(x => x.Event == SceneEvent.Hidden)
                .Where(x => x.Name.Equals(sceneName))
                .Subscribe(_ => es.enabled = true)
                .AddTo(this);
            
            // Destroy
            this.OnDestroyAsObservable()
                .Subscribe(_ =>
                {
                    // The scene name is unregistered from SceneManager when this object is
                    // destroyed.
                    scene.Remove(sceneName);
                });

            // Init
            Init();
        }

        /*******************************
         * 仮想通知
         *******************************/

        // 初期化通知
        protected virtual void Init(){}
        
        /// <summary>
        /// アクティブの切り替え
        /// </summary>
        /// <param name="active"></param>
        private void SetActiveChild(bool active)
        {
            // Turning on restores only the objects this class turned off, then empties the cache
            // so that a repeated call does nothing.
            if (active)
            {
                // アクティベート
                _ActiveObjects.ForEach(x => x.SetActive(true));
                _ActiveObjects.Clear();
            }
            else
            {
                // アクティブを切る
                foreach (Transform obj in gameObject.transform)
                {
                    // ディアクティベート
                    if (obj.gameObject.activeSelf)
                    {
                        // アクティブであれば切ってキャッシュ
                        _ActiveObjects.Add(obj.gameObject);
                    }
                }
                
                // Only direct children that were active are cached, so children that were already
                // inactive stay inactive after a restore; a second false call finds none active
                // and adds nothing.
                _ActiveObjects.ForEach(x => x.SetActive(false));
            }
        }

        // ボタン等決定SE
        protected void PlaySe() => SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
    }
}
