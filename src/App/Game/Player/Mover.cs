/*
 * Drives the player object in a 2D road game entirely through UniRx subscriptions set up in Start,
 * which share state through closure locals rather than fields. Every frame the transform moves by
 * the provider's velocity; while the tap is held near a valid curve point, the player is held on a
 * circle around that point and drift angle builds up. Trigger contacts with road pieces choose
 * which curve can be drifted on and track the furthest road reached, and with no drift in progress
 * they ease the heading back toward the road direction and damp the leftover swing. A levelup road
 * overrides speed and heading, and each LateUpdate checks the Dead layer to end the run. Game
 * status events from the provider reset state, start motion, and restore position on continue.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using UniRx.Triggers;
using UnityGame.App.Game.Define;
using UnityGame.App.Manager;
using UnityGame.Utility;
using UnityGame.Data;

namespace UnityGame.App.Game.Player
{
    /// <summary>
    /// 移動。
    /// </summary>
    public class Mover : MonoBehaviour {
        /// <summary>
        /// These are base scales that get multiplied by per-character factors from prov.Data; for
        /// example, with factors of 1, addCurvePower grows at 360 deg/s² up to a cap of 30 deg/s,
        /// reaching it after 1/12 s.
        /// </summary>
        const float BaseDriftAngleAddPower = 360.0f;
        const float BaseDriftAngleAddPowerMax = 30.0f;
        const float BaseDriftDeceleration = 180.0f;
        const float BaseReactionPower = 45.0f;
        const float ReactionDecelerationPower = 360.0f;
        const float DeadCollRadius = 0.1f;

        /// <summary>
        /// 開始。
        /// </summary>
        void Start() {
            // The locals below are captured by every subscription and act as the component's
            // state; a nonzero distance means a drift orbit is in progress with its radius locked.
            var prov = GetComponent<Provider>();
            var distance = 0.0f;
            var roadCurve = default(Road);
            var roadCurrent = default(Road);
            var curvePoint = default(RoadInfo);
            var roadQuat = Quaternion.identity;
            // Looked up once by tag, so a tagged Stage must already exist when Start runs.
            var stage = GameObject.FindWithTag("Game/Stage").GetComponent<Stage>();
            var res = prov.Data;
            var isAlive = false;
            var reactionPower = 0.0f;
            var reactionDecelerationDeg = 0.0f;
            var addCurvePower = 0.0f;
            var reactionPowerDir = 0.0f;
            var levelupTimer = 0.0f;

            // This runs every frame whatever the game status or isAlive, so whether the player
            // stands still depends only on prov.Velocity.
            this.UpdateAsObservable()
                .Subscribe(_ => {
                    this.transform.position += (Vector3)prov.Velocity * Time.deltaTime;
                })
                .AddTo(this);

            this.UpdateAsObservable()
                .Where(_ => isAlive && prov.IsTapHold && curvePoint != null)
                .Subscribe(_ => {
                    if(roadCurve != null) {
                        var pos = (Vector2)this.transform.position;
                        var flip = roadCurve.IsFlip() ? -1.0f : 1.0f;
                        var v = (pos - curvePoint.Object.transform.position.Vector2()).normalized;
                        var baseV = curvePoint.Quat * curvePoint.Road.StartQuat * Vector3.up;

                        // ベクトルから直線と曲線の内積で方向を判定、
                        if(Vector2.Dot(v, baseV) >= 0.0f || distance > 0.0f) {
                            if(distance == 0.0f) {
                                // The radius is taken on the first drift frame and held until
                                // release resets distance to zero.
                                distance = Vector2.Distance(pos, curvePoint.Object.transform.position.Vector2());
                            }
                            pos = curvePoint.Object.transform.position.Vector2() + v * distance;
                            {
                                // d is how far the snap onto the circle moved the player. That
                                // same length is re-applied along the tangent (v turned 90° in the
                                // curve's direction) and the result is projected back onto the
                                // circle, so the drift this frame becomes travel around the point.
                                var d = Vector2.Distance(this.transform.position.Vector2(), pos);
                                var vTmp = Quaternion.Euler(0.0f, 0.0f, 90.0f * flip) * v;
                                pos += vTmp.Vector2() * d;
                                vTmp = (pos - curvePoint.Object.transform.position.Vector2()).normalized;
                                this.transform.position = (Vector2)(curvePoint.Object.transform.position + vTmp * distance);
                            }
                            

                            var angle = Mathf.Atan2(v.y, v.x);
                            // The rate itself ramps up: each frame it adds deltaTime times the
                            // scaled base, and the scaled cap stops it growing further.
                            addCurvePower = Mathf.Min(addCurvePower + Time.deltaTime * BaseDriftAngleAddPower * res.DriftAngleAddPower, BaseDriftAngleAddPowerMax * res.DriftAngleAddPowerMax);
                            // Flipped curves push AngleCurveDegree toward -DriftAngleMax and
                            // others toward +DriftAngleMax, moving by the current rate times
                            // deltaTime.
                            if(roadCurve.IsFlip() == true) {
                                prov.AngleCurveDegree = Mathf.Max(prov.AngleCurveDegree - addCurvePower * Time.deltaTime, -res.DriftAngleMax);
                            }
                            else {
                                prov.AngleCurveDegree = Mathf.Min(prov.AngleCurveDegree + addCurvePower * Time.deltaTime, +res.DriftAngleMax);
                            }

                            if(roadCurve.IsFlip() == true) {
                                // Together with the flip factor, a flipped curve turns v=(0,1)
                                // into -90° where an unflipped one gives 90°.
                                angle = Mathf.PI - angle;
                            }
                            prov.AngleDegree = angle * flip * Mathf.Rad2Deg;

                            if(roadCurrent.IsCurve()) {
                                // roadQuat keeps the road's forward direction for the
                                // straightening step, which compares the heading against it after
                                // release.
                                roadQuat = roadCurrent.transform.rotation * Quaternion.Euler(0.0f, 0.0f, 90.0f * flip);
                            }
                            // These seed the swing that plays after release: its amplitude is the
                            // current drift angle, its phase starts at 180° times ReactionStart,
                            // and the sign is kept.
                            reactionPower = Mathf.Abs(prov.AngleCurveDegree);
                            reactionDecelerationDeg = BaseDriftDeceleration * res.ReactionStart;
                            reactionPowerDir = prov.AngleCurveDegree >= 0 ? 1 : -1;

                            prov.SetDrift(true);
                        }
                    }
                    // This is published whenever a curve point exists, even if no curve road has
                    // been touched.
                    prov.SetCurvePoint(curvePoint);
                })
                .AddTo(this);
            this.UpdateAsObservable()
                .Where(_ => prov.IsTapHold == false || isAlive == false)
                .Subscribe(_ => {
                    // Setting distance back to zero unlocks the nearest-curve-point search and the
                    // straightening step, both of which wait for it.
                    distance = 0.0f;
                    curvePoint = null;
                    prov.SetCurvePoint(null);
                    prov.SetDrift(false);
                })
                .AddTo(this);

            // Merging Enter and Stay makes this fire on every physics step while the player
            // overlaps a road, not only on first contact; each subscription below gets its own
            // copy of the events.
            var roadCurveInStream = this.OnTriggerEnter2DAsObservable().Merge(this.OnTriggerStay2DAsObservable())
                .Where(x => x.CompareTag("Game/Road"))
                .Select(x => x.GetComponentInParent<Road>())
                .Where(x => x != null)
                .Where(x => isAlive);

            var oldRoadCurve = roadCurve;
            roadCurveInStream
                .Subscribe(x => {
                    // A curve the player just left, as recorded in oldRoadCurve, can't be armed
                    // again straight away.
                    if(x.IsCurve() && roadCurve != x && oldRoadCurve != x) {
                        roadCurve = x;
                    }
                })
                .AddTo(this);

            var oldCurvePoint = curvePoint;
            // Each frame the position changes and no orbit is locked, the nearest valid curve
            // point is picked again. When it changes, the armed curve is moved into oldRoadCurve
            // and cleared, so the next curve has to be armed by a fresh contact.
            this.transform
                .ObserveEveryValueChanged(x => x.position)
                .Where(_ => distance == 0.0f)
                .Subscribe(_ => {
                    curvePoint = stage.GetValidCurvePointNearest(this.transform.position.Vector2());
                    if(oldCurvePoint != curvePoint) {
                        oldCurvePoint = curvePoint;
                        if(roadCurve != null) {
                            oldRoadCurve = roadCurve;
                        }
                        if(curvePoint == null) {
                            prov.SetCurvePoint(null);
                        }
                        roadCurve = null;                        
                    }
                })
                .AddTo(this);

            // Straightening only runs while touching a road, with no drift orbit, outside levelup,
            // and when the heading is already within AdjustStraightRange of the road direction.
            roadCurveInStream
                .Where(_ => distance == 0.0f)
                .Where(_ => levelupTimer == 0.0f)
                .Where(_ => Vector2.Dot(prov.Dir, roadQuat * Vector2.up) >= res.AdjustStraightRange)
                .Subscribe(x => {
                    // This gives the shortest signed turn. For a=350 and c=10, d is 340, which
                    // becomes -20, so the heading turns down from 10 through 0. For a=10 and
                    // c=350, d becomes -20 and is then negated to 20, so the heading turns up
                    // toward 370, the same as 10.
                    var a = roadQuat.eulerAngles.z;
                    var c = prov.AngleDegree;
                    var d = Mathf.Abs(a - c);
                    if(d > 180.0f) {
                        d = d - 360.0f;
                    }
                    if(c > a) {
                        d *= -1;
                    }
                    prov.AngleDegree += d * Time.deltaTime * res.AdjustStraightPower;

                    if(reactionPower > 0.0f) {
                        // The swing is a sine whose amplitude falls linearly while its phase
                        // advances mod 360. With factors of 1 and an amplitude of 30, it dies out
                        // after 2/3 s, during which the phase moves on 240°.
                        reactionPower = Mathf.Max(0.0f, reactionPower - Time.deltaTime * BaseReactionPower * res.ReactionPower);
                        reactionDecelerationDeg = (reactionDecelerationDeg + Time.deltaTime * ReactionDecelerationPower * res.ReactionDecelerationPower) % 360.0f;
                        var e = Mathf.Sin(reactionDecelerationDeg * Mathf.Deg2Rad);
                        prov.AngleCurveDegree = reactionPower * e * reactionPowerDir;
                    }
                    else {
                        prov.AngleCurveDegree = 0.0f;
                    }
                })
                .AddTo(this);

            // While on a levelup road, speed follows LevelupSpeedCurve over LevelupTime and then
            // stays at the level's rate. For example, a base speed of 10, a rate of 1.5 and a
            // curve value of 0.5 give 7.5.
            this.UpdateAsObservable()
                .Where(_ => isAlive)
                .Where(_ => roadCurrent != null && roadCurrent.RoadInfo != null && roadCurrent.RoadInfo.Road.RoadType == RoadType.Levelup)
                .Subscribe(_ => {
                    stage.SetLevelup(true);
                    levelupTimer += Time.deltaTime;
                    prov.Speed = prov.Data.Speed * roadCurrent.RoadInfo.Level.SpeedRate * prov.Data.LevelupSpeedCurve.Evaluate(levelupTimer / prov.Data.LevelupTime);
                    if(levelupTimer > prov.Data.LevelupTime) {
                        prov.Speed = prov.Data.Speed * roadCurrent.RoadInfo.Level.SpeedRate;
                    }
                    {
                        // The steering target keeps the road's centre on the cross axis and sits 5
                        // units ahead on the road's dominant axis, which pulls the player onto the
                        // centre line.
                        var pos = (Vector2)roadCurrent.transform.position;
                        var v = roadCurrent.transform.rotation * Vector2.up;
                        if(Mathf.Abs(v.y) > 0.5f) {
                            pos.y = this.transform.position.y + v.y * 5.0f;
                        }
                        else {
                            pos.x = this.transform.position.x + v.x * 5.0f;
                        }

                        var dir = pos - (Vector2)this.transform.position;
                        var angle = Mathf.Atan2(dir.y, dir.x);

                        // Atan2 measures from +x; subtracting 90 matches the up-based angle that
                        // roadQuat's z angle is compared against during straightening.
                        prov.AngleDegree = angle * Mathf.Rad2Deg - 90.0f;
                        prov.AngleCurveDegree = 0.0f;
                        // The swing is cleared so it does not resume after the levelup road ends.
                        reactionPower = 0.0f;
                        reactionDecelerationDeg = 0.0f;
                    }                    
                })
                .AddTo(this);
            this.UpdateAsObservable()
                .Where(_ => roadCurrent == null || roadCurrent.RoadInfo == null || roadCurrent.RoadInfo.Road.RoadType != RoadType.Levelup || isAlive == false)
                .Subscribe(_ => {
                    // This runs every frame off a levelup road, so each new levelup section starts
                    // its speed curve from zero.
                    levelupTimer = 0.0f;
                    stage.SetLevelup(false);
                })
                .AddTo(this);
            

            // Road numbers only increase, so touching an earlier road again is ignored; starting
            // at -1 lets road 0 be accepted.
            var roadNo = -1;
            this.OnTriggerEnter2DAsObservable().Merge(this.OnTriggerStay2DAsObservable())
                .Where(x => x.CompareTag("Game/Road"))
                .Select(x => x.GetComponentInParent<Road>())
                .Where(x => x != null)
                .Where(x => x.GetRoadNo() > roadNo)
                .Subscribe(x => {
                    roadNo = x.GetRoadNo();
                    stage?.SetRoadNo(roadNo);
                    prov?.SetRoadInfo(x.RoadInfo);
                    roadCurrent = x;
                })
                .AddTo(this);

            var mask = LayerMask.GetMask("Dead");
            var dead = new UnityEngine.Events.UnityAction(() => {
                prov.Speed = 0.0f;
                stage.SetGameStatus(GameStatus.Gameover);
                SoundManager.Instance?.PlaySe(SoundManager.Se.Die);
                isAlive = false;
            });
            var oldPos = this.transform.position;
            this.LateUpdateAsObservable()
                .Where(_ => isAlive)
                .Subscribe(_ => {
                    // The overlap circle catches a Dead collider under the player's current
                    // position.
                    var hit = Physics2D.OverlapCircle(this.transform.position, DeadCollRadius, mask);
                    if(hit != null && hit.CompareTag("Game/Dead")) {
                        dead();
                    }
                })
                .AddTo(this);
            this.LateUpdateAsObservable()
                .Where(_ => isAlive)
                .Subscribe(_ => {
                    // The linecast from last frame's position catches Dead colliders crossed
                    // between frames at high speed. oldPos is also set whenever the player is
                    // teleported, so the cast never sweeps across a jump.
                    var hit = Physics2D.Linecast(oldPos, this.transform.position, mask);
                    if(hit.collider != null && hit.collider.CompareTag("Game/Dead")) {
                        dead();
                    }
                    oldPos = this.transform.position;
                })
                .AddTo(this);

            var resetParam = new UnityEngine.Events.UnityAction(() => {
                prov.Speed = 0.0f;
                prov.AngleDegree = 0.0f;
                prov.AngleCurveDegree = 0.0f;
                // This chained assignment sets all five drift values to zero.
                reactionPowerDir = 
                addCurvePower =
                reactionDecelerationDeg = 
                reactionPower =
                distance = 0.0f;
            });
            prov.OnGameStatusStream()
                .Where(x => x == GameStatus.Init)
                .Subscribe(_ => {
                    resetParam();
                    roadNo = -1;
                    roadCurve = null;
                    // Pooled curve pieces come back in the next run, so the last run's curve must
                    // not stay barred from being picked.
                    oldRoadCurve = null;
                    roadCurrent = null;
                    curvePoint = null;
                    roadQuat = Quaternion.identity;
                    this.transform.position = oldPos = Vector2.zero;
                })
                .AddTo(this);
            // The start speed is cached here and refreshed on Init, then applied when the Game
            // status arrives, which also starts the alive-only streams.
            var speed = prov.Data.Speed;
            prov.OnGameStatusStream()
                .Where(x => x == GameStatus.Init)
                .Subscribe(_ => {
                    speed = prov.Data.Speed;
                })
                .AddTo(this);
            prov.OnGameStatusStream()
                .Where(x => x == GameStatus.Game)
                .Subscribe(_ => {
                    prov.Speed = speed;
                    isAlive = true;
                })
                .AddTo(this);
            prov.OnGameStatusStream()
                .Where(x => x == GameStatus.Continue)
                .Subscribe(_ => {
                    // roadNo is kept, so the continue point is looked up from the furthest road
                    // reached; roadCurrent must be set at this point because its level rate sets
                    // the resumed speed.
                    resetParam();
                    var param = stage.GetContinuePoint(roadNo, this.transform.position.Vector2());
                    this.transform.position = oldPos = param.Param0;
                    prov.AngleDegree = param.Param1;
                    speed = prov.Data.Speed * roadCurrent.RoadInfo.Level.SpeedRate;
                })
                .AddTo(this);

            // loopSe and loopIndex track the drift loop that is playing, so the previous one is
            // stopped before another starts and only one plays at a time.
            var loopSe = SoundManager.Se.Decide;
            var loopIndex = -1;
            prov.OnDriftStream
                .Where(x => x == true)
                .Subscribe(_ => {
                    SoundManager.Instance?.StopSe(loopSe, loopIndex);
                    // Random.Range with integers excludes the upper bound, so this picks Drift1 or
                    // the value right after it, Drift2.
                    loopSe = SoundManager.Se.Drift1 + UnityEngine.Random.Range(0, 2);
                    loopIndex = SoundManager.Instance?.PlaySe(loopSe) ?? -1;
                })
                .AddTo(this);
            prov.OnDriftStream
                .Where(x => x == false)
                .Subscribe(_ => {
                    // When the drift ends, the loop started by the last drift is stopped.
                    SoundManager.Instance?.StopSe(loopSe, loopIndex);
                })
                .AddTo(this);
        }
    }
}
