/*
 * Pooled background decoration placed along the road. The pool calls Activate with a BgObjectInfo
 * to position, scale, choose sprites and tint the renderers, and subscribes to OnFinishStream to
 * learn when the object can be returned. Start subscribes to the stage and player streams, and a
 * Reset status, the object falling out of range of the player, or the player passing the object's
 * level each call the shared finish action. That action signals the finish stream and clears
 * BgObjectInfo, which disables all three subscriptions until the next Activate.
 */
using UniRx;
using UnityEngine;
using System.Linq;
using UnityGame.Utility;
using System;
using UnityGame.App.Game;
using UnityGame.Data;
using UnityEngine.Events;

namespace UnityGame.App.Game
{
    /// <summary>
    /// ゲーム背景オブジェクト
    /// </summary>
    public class BgObject : MonoBehaviour, UnityGame.Utility.IPoolObject<BgObjectInfo>
    {
        /// <summary>
        /// One sprite slot: the renderer's sprite, its local offset, and which colour of the level
        /// palette tints it.
        /// </summary>
        [System.Serializable]
        private class SettingData
        {
            public UnityGame.Data.BgObjectColorType Type;
            public Sprite Sprite;
            public Vector2 Offset = Vector2.zero;
        }

        [System.Serializable]
        private class SpriteSettings
        {
            public SettingData[] SettingDatas;
        }

        /// <summary>
        /// データ(タイプ保存)・
        /// </summary>
        [SerializeField]
        private DataBgObjectColor _DataBgObjectColor;
        /// <summary>
        /// オブジェクトの見た目
        /// </summary>
        [SerializeField]
        private SpriteRenderer[] _Rendereres;
        /// <summary>
        /// スプライトの設定
        /// </summary>
        [SerializeField]
        private SpriteSettings[] _SpriteSettings;

        /// <summary>
        /// オブジェクト消滅距離
        /// </summary>
        private const float DissapearRange = 10f;

        /// <summary>
        /// Created lazily by OnFinishStream, so a finish raised before the pool has asked for the
        /// stream is not signalled.
        /// </summary>
        private UniRx.Subject<UniRx.Unit> _FinishStream;

        /// <summary>
        /// BGオブジェクト情報
        /// </summary>
        public BgObjectInfo BgObjectInfo { get; private set; }

        /// <summary>
        /// 開始
        /// </summary>
        void Start()
        {
            var stage = GameObject.FindWithTag("Game/Stage")?.GetComponent<Stage>();
            // Without a stage no release subscriptions are made, so the object is never reported
            // finished.
            if (stage == null)
            {
                return;
            }

            var playerObj = GameObject.FindWithTag("Player");
            var rigid = playerObj?.GetComponent<Rigidbody2D>();
            var prov = playerObj?.GetComponent<Player.Provider>();

            UnityAction finished = () =>
                {
                    // エレメント消えたら通知
                    _FinishStream?.OnNext(UniRx.Unit.Default);

                    // 情報削除
                    BgObjectInfo = null;
                };

            // 初期化中なら
            stage.OnGameStatusStream().Where(_ => BgObjectInfo != null).Where(x => x == Define.GameStatus.Reset).Subscribe(_ =>
            {
                finished();
            });
            // 範囲外になったら消滅
            stage.OnRoadStream().Where(_ => BgObjectInfo != null).Where(x => RoadUtil.CheckDissapearFromDirAndDistance(rigid.position, (Vector2)transform.position, BgObjectInfo.Quat, DissapearRange)).Subscribe(_ =>
            {
                finished();
            });
            // Objects placed for a level are released once the player reaches a higher level;
            // objects with no level, or level 0 or below, are not released this way.
            prov?.OnRoadInfoStream.Where(_ => BgObjectInfo != null).Where(x => x != null && x.Level != null && BgObjectInfo.Level != null && BgObjectInfo.Level.Lv > 0 && x.Level.Lv > BgObjectInfo.Level.Lv).Subscribe(x =>
            {
                finished();
            });
        }

        /// <summary>
        /// 表示される際に呼ぶ
        /// </summary>
        /// <param name="info">エレメントの情報</param>
        void IPoolObject<BgObjectInfo>.Activate(BgObjectInfo info)
        {
            BgObjectInfo = info;
            // The background's own offset is rotated by the road orientation before being added,
            // so it stays in the road's local frame.
            transform.position = info.Pos + info.Quat * info.Bg.Pos;
            transform.rotation = info.Quat * info.Bg.Rot;
            transform.localScale = info.Bg.Scale;
            // A zero scale is treated as (1, 1, 1).
            if (transform.localScale == Vector3.zero)
            {
                transform.localScale = Vector3.one;
            }

            // The enum value of the background type is used directly as the index into the sprite
            // settings.
            var setting = _SpriteSettings[(int)info.Bg.BgObjectType];

            var list = _Rendereres.ToList();
            // Objects with no level, or level 0 or below, use the level 1 palette; if no palette
            // entry matches, renderers are tinted white.
            var colorData = (info.Level != null && info.Level.Lv > 0) ? _DataBgObjectColor.Params.FirstOrDefault(x => x.Lv == info.Level.Lv) : _DataBgObjectColor.Params.FirstOrDefault(x => x.Lv == 1);
            list.ForEach(x =>
                {
                    x.enabled = false;
                    var i = list.IndexOf(x);
                    // Renderers beyond the number of setting entries stay disabled; e.g. with four
                    // renderers and two entries only the first two are shown.
                    if (i < setting.SettingDatas.Length)
                    {
                        x.enabled = true;
                        x.sprite = setting.SettingDatas[i].Sprite;
                        x.transform.localPosition = setting.SettingDatas[i].Offset;
                        x.color = colorData != null ? colorData.Colors[(int)setting.SettingDatas[i].Type] : Color.white;
                    }
                });
        }

        /// <summary>
        /// 終了
        /// </summary>
        /// <returns>終了ストリーム</returns>
        IObservable<UniRx.Unit> IPoolObject<BgObjectInfo>.OnFinishStream()
        {
            return _FinishStream ?? (_FinishStream = new UniRx.Subject<UniRx.Unit>());
        }
    }
}
