using System;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityGame.App.Game.Define;
using UnityGame.Utility;

namespace UnityGame.App.Game
{
    /// <summary>
    /// Pooled road piece. Activate places it from a RoadInfo (a curve point also registers itself
    /// on the stage), and it reports completion on the finish stream when reset or left behind, so
    /// the pooler can recycle it.
    ///
    /// The prefab is built for the shapes RoadUtil describes: straight and level-up pieces for a
    /// length of 1 (stretched here to their Length), curves turning left (mirrored here when
    /// flipped).
    /// </summary>
    public class Road : MonoBehaviour, IPoolObject<RoadInfo>
    {
        #region Define

        /// <summary>
        /// How much longer a width-switch level-up road is; the stage moves its cursor by the same
        /// amount.
        /// </summary>
        private const float SwitchLength = 3.4f;

        /// <summary>
        /// Recycle distance, measured from the piece's end once the player is past it.
        /// </summary>
        private const float DissapearRange = 10.0f;

        #endregion

        #region Field

        /// <summary>
        /// Road surface; the player draws itself above its sorting order.
        /// </summary>
        [SerializeField] private SpriteRenderer _Renderer;

        private Stage _Stage;
        private Subject<Unit> _FinishStream;
        private Vector2 _EndPos;
        private Quaternion _EndQuat;
        private bool _IsCurveEnd;

        #endregion

        #region Accessor

        public RoadInfo RoadInfo { get; private set; }

        /// <summary>
        /// A flipped curve turns right instead of left.
        /// </summary>
        public bool IsFlip() => RoadInfo.Road.SubType == RoadSubType.Flip;

        public bool IsCurve() => RoadInfo.Road.RoadType == RoadType.CurveL || RoadInfo.Road.RoadType == RoadType.CurveS;

        /// <summary>
        /// True for the curve piece that finishes its turn: the one leaving in the turn's exit
        /// direction (EndQuat). A turn longer than 90 degrees is made of several pieces.
        /// </summary>
        public bool IsCurveEnd() => IsCurve() && _IsCurveEnd;

        public int GetRoadNo() => RoadInfo.No;

        #endregion

        #region UnityMethod

        void Start()
        {
            if (_Stage == null)
            {
                return;
            }
            var rigid = GameObject.FindWithTag("Player")?.GetComponent<Rigidbody2D>();

            // 終了処理
            var finished = new UnityAction(() =>
            {
                // Removing a point that is not registered does nothing, so every piece may call
                // it.
                _Stage.RemoveCurvePoint(RoadInfo);
                _FinishStream?.OnNext(Unit.Default);
            });

            // リセット監視
            _Stage
                .OnGameStatusStream()
                .Where(x => x == GameStatus.Reset)
                .Subscribe(_ => finished());

            // 先へ進んだ時の消失: two pieces behind the player's and out of reach behind it
            _Stage
                .OnRoadStream()
                .Where(x => x - 2 > RoadInfo.No)
                .Where(_ => rigid != null && RoadUtil.CheckDissapearFromDirAndDistance(rigid.position, _EndPos, _EndQuat, DissapearRange))
                .Subscribe(_ => finished());
        }

        #endregion

        #region IPoolObject

        /// <summary>
        /// Pool entry point: places the piece in the section's frame, stretches or mirrors it to
        /// its shape and registers a curve point.
        /// </summary>
        void IPoolObject<RoadInfo>.Activate(RoadInfo info)
        {
            if (_Stage == null)
            {
                _Stage = GameObject.FindWithTag("Game/Stage")?.GetComponent<Stage>();
            }

            RoadInfo = info;
            info.Renderer = _Renderer;
            transform.position = info.Pos + info.Quat * info.Road.Pos;
            transform.rotation = info.Quat * info.Road.Rot;

            var pos = Vector3.zero;
            var rot = Quaternion.identity;
            RoadUtil.CalcPosAndRot(info.Road, out pos, out rot);
            if (info.Road.SubType == RoadSubType.LevelupSwitch)
            {
                pos.y += SwitchLength;
            }
            _EndPos = transform.position + transform.rotation * pos;
            _EndQuat = transform.rotation * rot;
            _IsCurveEnd = Quaternion.Angle(info.Road.Rot * rot, info.Road.EndQuat) < 1.0f;

            // Straight and level-up prefabs are one unit long; curves are built turning left.
            var isStretch = !IsCurve() && !info.Road.IsCurvePoint();
            transform.localScale = new Vector3(IsFlip() ? -1.0f : 1.0f, isStretch ? pos.y : 1.0f, 1.0f);

            if (info.Road.IsCurvePoint())
            {
                _Stage?.AddCurvePoint(info);
            }
        }

        IObservable<Unit> IPoolObject<RoadInfo>.OnFinishStream()
        {
            return _FinishStream ?? (_FinishStream = new Subject<Unit>());
        }

        #endregion
    }
}
