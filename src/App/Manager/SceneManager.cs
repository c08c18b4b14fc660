/*
 * Tracks which scenes are loaded and runs scene changes as events on two lazily created streams.
 * Add and Remove keep _SceneList in registration order. Change loads a scene that is not listed
 * and emits PreLoad then Loaded. For a listed scene it emits Hide instead. Loaded and Hide carry a
 * CallbackAnim that the receiver calls after its transition; that callback emits Showed or Hidden
 * and unloads scenes. An event only goes out on a stream that already exists.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UniRx;
using UnityGame.Core;

namespace UnityGame.App.Manager
{
    /// <summary>
    /// シーンパラメータ.
    /// </summary>
    public class SceneParam
    {
        /// <summary>
        /// シーンイベント.
        /// </summary>
        /// <value>The event.</value>
        public SceneEvent Event { get; set; }

        /// <summary>
        /// シーン名.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// 優先度.
        /// </summary>
        /// <value>The priority.</value>
        public int Priority { get; set; }

        /// <summary>
        /// アニメーション終了時実行関数.
        /// </summary>
        /// <value>The callback anim.</value>
        public UnityAction CallbackAnim { get; set; }

        /// <summary>
        /// ターゲットのオブジェクトに持たせるデータ.
        /// </summary>
        public object Param { get; set; }
    }

    /// <summary>
    /// シーン管理.
    /// </summary>
    public class SceneManager : Singleton<SceneManager>
    {
        /// <summary>
        /// Scene names in the order Add was called. Unloading in Change does not drop names; only
        /// Remove does.
        /// </summary>
        private List<string> _SceneList = new List<string>();
        /// <summary>
        /// Created by the first Add call. Until then Change emits nothing on it, and it skips the
        /// Hide branch's unloading entirely.
        /// </summary>
        private Subject<SceneParam> _StreamScene;

        /// <summary>
        /// シーン入口.
        /// </summary>
        /// <param name="name">Name.</param>
        public IObservable<SceneParam> Add(string name)
        {
            _SceneList.Add(name);

            // The first scene to register becomes the active scene, unless Change has already set
            // one.
            if (string.IsNullOrEmpty(_ActiveName))
            {
                _ActiveName = name;
            }

            // Every caller gets the same Subject, so each subscriber sees events for all scenes;
            // SceneParam.Name tells them apart.
            return _StreamScene ?? (_StreamScene = new Subject<SceneParam>());
        }

        /// <summary>
        /// シーン出口.
        /// </summary>
        /// <param name="name">Name.</param>
        public void Remove(string name)
        {
            _SceneList.Remove(name);
        }

        /// <summary>
        /// シーンが読込済み？.
        /// </summary>
        /// <returns><c>true</c>, if exist was ised, <c>false</c> otherwise.</returns>
        /// <param name="name">Name.</param>
        public bool IsExist(string name)
        {
            return _SceneList.Any(x => x.Equals(name));
        }

        private Subject<SceneParam> _StreamChangeScene;
        private string _ActiveName;

        /// <summary>
        /// シーンを読み込む.
        /// </summary>
        /// <param name="name">シーン名</param>
        /// <param name="isSingle">既読シーンをリロードしない.</param>
        /// <param name="param">シーンが保持するデータ</param>
        public void Change(string name, bool isSingle = false, object param = null)
        {
            // The active name is updated before branching, so it changes even when the target
            // scene is already loaded.
            _ActiveName = name;

            if(!_SceneList.Any(x => x.Equals(name)))
            {
                if (_StreamScene != null)
                {
                    // PreLoad is sent before the asynchronous load starts, so listeners can react
                    // before the new scene exists.
                    _StreamScene.OnNext(new SceneParam
                    {
                        Event = SceneEvent.PreLoad,
                        Name = name,
                    });
                }

                // 次のシーンをロードをして表示.
                UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(name, isSingle ? LoadSceneMode.Single : LoadSceneMode.Additive)
                    .AsObservable()
                    .Subscribe(__ =>
                    {
                        if (_StreamScene != null)
                        {
                            // Loaded carries Priority, the list size when loading finished, plus
                            // the caller's param. Nothing further happens until a listener invokes
                            // CallbackAnim.
                            _StreamScene.OnNext(new SceneParam
                            {
                                Event = SceneEvent.Loaded,
                                Name = name,
                                Priority = _SceneList.Count,
                                Param = param,
                                CallbackAnim = () =>
                                {
                                    SceneParam paramShow = new SceneParam
                                    {
                                        Event = SceneEvent.Showed,
                                            Name = name,
                                    };
                                    if (_StreamScene != null)
                                    {
                                        _StreamScene.OnNext(paramShow);
                                    }
                                    if (_StreamChangeScene != null)
                                    {
                                        _StreamChangeScene.OnNext(paramShow);
                                    }
                                    // In single mode, after Showed is sent, the first sceneCount
                                    // minus one names in _SceneList are resolved by name and all
                                    // except the new scene are unloaded. The list must hold at
                                    // least that many names.
                                    if (isSingle)
                                    {
                                        // 前のシーンをアンロード.
                                        Enumerable.Range(0, UnityEngine.SceneManagement.SceneManager.sceneCount - 1)
                                        .Select(x => UnityEngine.SceneManagement.SceneManager.GetSceneByName(_SceneList[x]))
                                        .Where(x => !x.name.Equals(name))
                                        .ToList()
                                        .ForEach(x =>
                                        {
                                            UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(x.name);
                                        });
                                    }
                                }
                            });
                        }
                    });
            }
            else
            {
                // An already listed scene is not reloaded. Listeners get Hide, and calling its
                // CallbackAnim unloads every scene registered after this one.
                if (_StreamScene != null)
                {
                    // 指定シーン以降をアンロード.
                    _StreamScene.OnNext(new SceneParam
                    {
                        Event = SceneEvent.Hide,
                        Name = name,
                        Priority = _SceneList.Count,
                        Param = param,
                        CallbackAnim = () =>
                        {
                            var index = _SceneList.IndexOf(name);
                            // Example: list Title, Menu, Shop and Change("Menu") gives index 1, so
                            // the range starts at 2 with length 1 and only Shop is unloaded.
                            Enumerable.Range(index + 1, _SceneList.Count - (index + 1))
                                .Select(x => _SceneList[x])
                                .ToList()
                                .ForEach(x =>
                            {
                                UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(x);
                            });

                            SceneParam paramHidden = new SceneParam
                            {
                                Event = SceneEvent.Hidden,
                                Name = name,
                            };
                            if (_StreamScene != null)
                            {
                                _StreamScene.OnNext(paramHidden);
                            }
                            if (_StreamChangeScene != null)
                            {
                                _StreamChangeScene.OnNext(paramHidden);
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// 最新シーンをリロード.
        /// </summary>
        public void Reload()
        {
            // Reloads the active scene in single mode and emits only Showed, with no PreLoad or
            // Loaded step.
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(_ActiveName, LoadSceneMode.Single)
                .AsObservable()
                .Subscribe(_ =>
                {
                    SceneParam param = new SceneParam
                    {
                        Event = SceneEvent.Showed,
                            Name = _ActiveName,
                    };
                    if (_StreamScene != null)
                    {
                        _StreamScene.OnNext(param);
                    }
                    if (_StreamChangeScene != null)
                    {
                        _StreamChangeScene.OnNext(param);
                    }
                });
        }

        /// <summary>
        /// １つ前のシーンへ戻る.
        /// </summary>
        public void Back()
        {
            // 前のシーンをアンロード.
            if (_SceneList.Count > 1)
            {
                // The previous entry is always in the list, so Change takes the Hide branch.
                // Example: Title, Menu, Shop goes back to Menu and unloads Shop once CallbackAnim
                // runs.
                var prev = _SceneList[_SceneList.Count - 2];
                Change(prev, false);
            }
        }

        /// <summary>
        /// シーン切り替わり通知.
        /// </summary>
        /// <returns>The change scene.</returns>
        public IObservable<SceneParam> OnChangeScene()
        {
            // Created on first request; earlier scene changes were not sent to it.
            return _StreamChangeScene ?? (_StreamChangeScene = new Subject<SceneParam>());
        }

        /// <summary>
        /// アクティブなシーン.
        /// </summary>
        /// <value>The name of the active.</value>
        public string ActiveName
        {
            get
            {
                return _ActiveName;
            }
        }

        /// <summary>
        /// 重複チェック.
        /// </summary>
        void Awake()
        {
            // If the singleton already refers to another object, this duplicate's GameObject is
            // destroyed.
            if (Instance != this)
            {
                // 重複削除.
                Destroy(gameObject);
                return;
            }
        }
    }
}
