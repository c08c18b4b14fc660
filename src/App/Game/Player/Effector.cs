/*
 * Drives the player's visual and sound effects by subscribing, in Start, to the Provider's drift,
 * perfect-turn and road-info streams and to the Stage's game-status and fever streams. The drift
 * and fever events switch the main trail, the perfect trail, the particles and the fever effect on
 * and off. The game-status events show or hide the dead effect. The trail is detached from its
 * parent at startup, so it draws in world space until a drift event reattaches it.
 */
namespace UnityGame.App.Game.Player
{
    using System.Linq;
    using UniRx;
    using UnityEngine;
    using UnityGame.App.Game.Effect;
    using UnityGame.App.Manager;
    using UnityGame.Core;

    public class Effector : MonoBehaviour
    {
        [SerializeField]
        private TrailRenderer _Trail = null;

        [SerializeField]
        private TrailRenderer _TrailPerfect;

        [SerializeField]
        private ParticleSystem _Particle = null;

        [SerializeField]
        private GameObject _EffectDead;

        [SerializeField]
        private SpriteRenderer _RendererBody;

        /// <summary>
        ///     Perfectターン成功の演出
        /// </summary>
        [SerializeField]
        private GameObject _EffectPerfect;

        private void Start()
        {
            // Captured before the trail is detached further down, so drift events can put it back
            // under its original parent.
            var defaultParent = this._Trail.transform.parent;

            var prov = this.GetComponent<Provider>();

            // ドリフト中は他のオブジェクトに追従しないようにする
            prov.OnDriftStream.Subscribe(x =>
            {
                //軌跡の親を変更

                if (x)
                {
                    // The trail is disabled and cleared before it moves, so no stray segment is
                    // drawn from its old world position to the reset local origin.
                    this._Trail.enabled = false;
                    this._Trail.Clear();
                    this._Trail.transform.SetParent(defaultParent);
                    this._Trail.transform.localPosition = Vector3.zero;
                    this._Trail.enabled = true;
                }
                else
                {
                    // Passing true keeps the trail's current world position when it is unparented,
                    // so the trail stays where it was instead of jumping.
                    this._Trail.transform.SetParent(null, true);
                }
            });
            prov.OnDriftStream.Subscribe(x =>
            {
                if (x)
                {
                    _Particle.Play();
                }
                else
                {
                    _Particle.Stop();
                }
            });

            this._Trail.transform.SetParent(null);

            // パーフェクトターン成功時のエフェクト 成功中をストリームで渡して切り替える
            prov.OnPerfectTurnEffectStream.Subscribe(x =>
            {
                if (x)
                {
                    // Both gradients come from the Provider's Data, so this switch only changes
                    // colour and leaves the trail's geometry as it is.
                    _Trail.colorGradient = prov.Data.PerfectTurnTrailColor;
                }
                else
                {
                    _Trail.colorGradient = prov.Data.DefaultTrailColor;
                }
            });

            var stage = GameObject.FindWithTag("Game/Stage")?.GetComponent<Stage>();

            stage.OnGameStatusStream().Where(x => x == Define.GameStatus.Continue).Subscribe(_ =>
            {
                // The main trail is turned off on Continue and only turned back on by the next
                // drift-start event.
                this._Trail.enabled = false;
            });

            stage.OnFeverStream().Subscribe(x =>
            {
                this._TrailPerfect.enabled = x;
            });

            stage.OnFeverStream().Subscribe(x =>
            {
                _EffectPerfect.SetActive(x);
            });

            // Holds the last level applied, so the trail gradient is rebuilt only on a level
            // change: for levels 1, 1, 2 it is built twice. A first level of 0 matches the start
            // value and is skipped.
            var lv = 0;
            prov.OnRoadInfoStream.Where(x => x != null && x.Level != null && x.Level.Lv != lv)
                .Subscribe(x =>
                {
                    lv = x.Level.Lv;
                    var gradient = new Gradient();
                    // The colour is BgColor at both ends, and alpha fades from 1 at the head to 0
                    // at the tail.
                    gradient.SetKeys(new GradientColorKey[] { new GradientColorKey(x.Level.BgColor, default), new GradientColorKey(x.Level.BgColor, 1f) },
                        new GradientAlphaKey[] { new GradientAlphaKey(1, default), new GradientAlphaKey(0, 1) });
                    _TrailPerfect.colorGradient = gradient;
                });

            stage.OnGameStatusStream().Where(x => x == Define.GameStatus.Lobby || x == Define.GameStatus.Continue)
                .Subscribe(_ =>
                    {
                        // Lobby and Continue both hide the dead effect that Gameover shows.
                        _EffectDead.SetActive(false);
                    }
                );

            // ゲームオーバーになったら死亡エフェクトを表示
            stage.OnGameStatusStream().Where(x => x == Define.GameStatus.Gameover)
                .Subscribe(_ =>
                    {
                        _EffectDead.SetActive(true);
                        var sr = _EffectDead.GetSpriteRenderer();
                        sr.sprite = _RendererBody.sprite;
                        sr.SetColorA(0);
                        // The dead effect's alpha rises from 0 to 0.4 over 0.2 seconds, starting
                        // from the transparent value set just above.
                        LeanTween.value(0, 0.4f, 0.2f).setOnUpdate(x => { sr.SetColorA(x); });
                    }
                );

            // Feverが始まったら
            stage.OnFeverStream().Where(x => x)
                .Subscribe(_ =>
                {
                    // Each fever start calls Run on every IFever on this object or its children.
                    GetComponentsInChildren<IFever>().ToList().ForEach(x =>
                    {
                        x.Run();
                    });
                });

            //Feverが始まったら SE
            stage.OnFeverStream().Where(x => x)
                .Subscribe(x =>
                {
                    SoundManager.Instance?.PlaySe(SoundManager.Se.FeverStart);
                });
        }
    }
}
