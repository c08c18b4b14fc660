/*
 * Builds an endless road course ahead of the player from level and stage data. Build requests wait
 * in a queue that the Update loop drains one at a time. Each request lays out pooled road, post
 * and background pieces over several frames, then moves a shared cursor position and rotation to
 * the end of what it built. SetRoadQueue picks the next phase and decides when the level rises;
 * road progress reported through SetRoadNo refills the queue, and DonePost feeds the score. Game
 * status, coin, fever and level-up values are exposed as UniRx streams, and a Reset status returns
 * everything to Init one frame later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityGame.App.Game.Pooler;
using UnityGame.App.Manager;
using UnityGame.Data;
using UnityGame.Utility;
using UnityGame.App.Game.Define;

namespace UnityGame.App.Game
{
    /// <summary>
    /// Placement data handed to the background pooler: the background entry to show, the level it
    /// belongs to, its pooled object, and the cursor position and rotation at which its stage
    /// began.
    /// </summary>
    public class BgObjectInfo
    {
        public BgObjectData Bg { get; set; }
        public LevelData Level { get; set; }
        public GameObject Object { get; set; }
        public Vector3 Pos { get; set; }
        public Quaternion Quat { get; set; } = Quaternion.identity;
    }

    public class Stage : MonoBehaviour
    {
        //  データ管理クラス
        [SerializeField]
        protected DataLevel _DataLevel;
        [SerializeField]
        protected DataStage _DataStage;
        [SerializeField]
        protected DataStage _DataStageFixed;
        [SerializeField]
        protected DataBgObject _DataBgObject;
        [SerializeField]
        protected DataBgObject _DataBgObjectFixed;

        private PostPooler _PostPooler;
        private BgObjectPooler _BgObjectPooler;

        private Subject<int> _RoadStream;
        private Subject<int> _PostStream;
        private ReactiveProperty<GameStatus> _GameStatusStream;

        private class PoolerDef
        {
            public string Tag;
            public Pooler<Road, RoadInfo> Pooler;
        }

        /// <summary>
        /// The order must match the integer values of RoadType, because SetRoad indexes this array
        /// with (int)data.RoadType; Start fills each Pooler from the object carrying the tag.
        /// </summary>
        private PoolerDef[] _PoolerClass = new PoolerDef[]
        {
            new PoolerDef{ Tag = "Pooler/RoadStraight" },
            new PoolerDef{ Tag = "Pooler/RoadCurveL" },
            new PoolerDef{ Tag = "Pooler/RoadCurveS" },
            new PoolerDef{ Tag = "Pooler/RoadCurvePoint" },
            new PoolerDef{ Tag = "Pooler/RoadLevelup" },
        };

        private ReactiveProperty<float> _CoinStream = new ReactiveProperty<float>();
        private ReactiveProperty<bool> _FeverStream = new ReactiveProperty<bool>();
        private ReactiveProperty<bool> _LevelupStream = new ReactiveProperty<bool>();

        /// <summary>
        /// Shared build cursor and counters that every creation coroutine reads and advances;
        /// IsCreating stops the Update loop from starting a second build while one is running.
        /// </summary>
        protected CreateParameter _Creator = new CreateParameter();

        /// <summary>
        /// Front phase used for the first stage of a level when the tutorial config flag is off,
        /// matched by equality against the level's PhaseFront entries.
        /// </summary>
        private static PhaseData _TutorialFhase = new PhaseData{ Phase = Define.Phase.Front, String = "a", ID = 7 };

        /// <summary>
        /// One pending build request: StageData, the default, builds the stage matching Phase, and
        /// the two level-up kinds build the fixed level-up road for Level.
        /// </summary>
        protected class Queue
        {
            public enum CreateTypeDef
            {
                StageData, LevelupRoad, LevelupRoadSwitch,
            }

            public CreateTypeDef CreateType { get; set; }
            public LevelData Level { get; set; }
            public PhaseData Phase { get; set; }
        }

        protected class CreateParameter
        {
            public int StageLv;
            public int CreateCount;
            public bool IsCreating;
            /// <summary>
            /// RoadNo and PostNo are the next numbers to hand out; road progress is compared with
            /// RoadNo to decide when to queue more.
            /// </summary>
            public int RoadNo;
            public int PostNo;

            public Vector2 Pos;
            public Quaternion Quat;
            /// <summary>
            /// Curve points registered through AddCurvePoint and searched by
            /// GetValidCurvePointNearest.
            /// </summary>
            public List<RoadInfo> CurvePoint = new List<RoadInfo>();
            public List<Queue> Queue = new List<Queue>();

            /// <summary>
            /// Runs on every Init; StageLv restarts at 1, so SetRoadQueue needs a level with Lv 1
            /// in the level data.
            /// </summary>
            public void Reset()
            {
                StageLv = 1;
                CreateCount = 0;
                IsCreating = false;
                RoadNo = 0;
                PostNo = 0;

                Pos = Vector2.zero;
                Quat = Quaternion.identity;
                CurvePoint.Clear();
                Queue.Clear();
            }
        }

        protected virtual void Start()
        {
            Enumerable.Range(0, _PoolerClass.Length).ToList().ForEach(x =>
            {
                _PoolerClass[x].Pooler = GameObject.FindWithTag(_PoolerClass[x].Tag).GetComponent<Pooler<Road, RoadInfo>>();
            });
            _PostPooler = GameObject.FindWithTag("Pooler/Post").GetComponent<PostPooler>();
            _BgObjectPooler = GameObject.FindWithTag("Pooler/BgObject").GetComponent<BgObjectPooler>();

            OnGameStatusStream().Where(x => x == GameStatus.Init).Subscribe(_ =>
            {
                // Init can arrive while earlier builds are still running, and stopping them first
                // keeps old coroutines from advancing the freshly reset cursor.
                StopAllCoroutines();
                _Creator.Reset();
                // StartCoroutine runs CreateFirstStraight up to its first yield at once, and it
                // sets IsCreating before that yield, so the stage queued on the next line waits
                // until the starting straight has moved the cursor.
                StartCoroutine(CreateFirstStraight());
                SetRoadQueue();

                _PostStream?.OnNext(0);

                _CoinStream.Value = 0f;
                _FeverStream.Value = false;
            });
            // SetGameStatus writes _GameStatusStream directly, so this depends on the
            // OnGameStatusStream call above having created it.
            SetGameStatus(GameStatus.Init);

            //  Create Road/Post
            this.UpdateAsObservable()
                .Where(_ => !_Creator.IsCreating)
                .Where(_ => _Creator.Queue.Count > 0)
                .Subscribe(_ =>
                {
                    // Requests are handled strictly in order, and the next one is only taken after
                    // the running coroutine clears IsCreating.
                    var queue = _Creator.Queue[0];
                    _Creator.Queue.RemoveAt(0);
                    switch (queue.CreateType)
                    {
                        case Queue.CreateTypeDef.StageData:
                            StartCoroutine(Create(queue));
                            break;
                        case Queue.CreateTypeDef.LevelupRoad:
                        case Queue.CreateTypeDef.LevelupRoadSwitch:
                            StartCoroutine(CreateLevelupRoad(queue));
                            break;
                    }
                });

            // Keeps about ten roads of lead: with RoadNo at 30, a report of road 20 or higher
            // queues another stage. Each qualifying report queues one, so repeated reports of the
            // same number add more.
            OnRoadStream().Where(x => x >= _Creator.RoadNo - 10).Subscribe(_ => SetRoadQueue());

            //  Score
            var score = 0;
            var save = SaveManager.Instance;
            OnPostStream().Where(x => x > score).Subscribe(x => score = x);
            OnGameStatusStream().Where(x => x == GameStatus.Gameover).Where(_ => score > save.Score).Subscribe(_ =>
            {
                save.Score = score;
                Utility.RankingGPG.PostScore(score);
            });
            // Saving is subscribed separately from the best-score check, so it happens on every
            // Gameover.
            OnGameStatusStream().Where(x => x == GameStatus.Gameover).Subscribe(_ => save.Save());

            //  Reset
            OnGameStatusStream().Where(x => x == GameStatus.Reset).DelayFrame(1).Subscribe(_ => SetGameStatus(GameStatus.Init));
        }

        /// <summary>
        /// Builds one stage. Background objects start in parallel, then road and post entries are
        /// placed alternately, five frames apart, all relative to the cursor as it stood when the
        /// stage began.
        /// </summary>
        private IEnumerator Create(Queue queue)
        {
            _Creator.IsCreating = true;

            StartCoroutine(CreateBgObject(queue));

            var data = _DataStage.Stage.FirstOrDefault(x => x.Phase.Equals(queue.Phase));
            int indexRoad = 0, indexPost = 0;
            do
            {
                if( indexRoad < data.RoadDataList.Count )
                {
                    var road = data.RoadDataList[indexRoad++];
                    SetRoad(road, queue.Level, queue.Phase, _Creator.Pos, _Creator.Quat);
                    yield return Observable.ReturnUnit().DelayFrame(5).ToYieldInstruction();
                }

                if( indexPost < data.PostDataList.Count )
                {
                    var post = data.PostDataList[indexPost++];
                    SetPost(post, queue.Level, _Creator.Pos, _Creator.Quat);
                    yield return Observable.ReturnUnit().DelayFrame(5).ToYieldInstruction();
                }
            } while ( indexRoad < data.RoadDataList.Count || indexPost < data.PostDataList.Count );

            Vector3 pos = Vector3.zero;
            Quaternion rot = Quaternion.identity;
            // The cursor moves to the end of the last road that is not a curve point.
            // CalcPosAndRot gives that road's end offset and turn in its own frame; the offset is
            // rotated by the road's Rot and then by the cursor rotation before it is added, and
            // the Vector2 cast drops z.
            var lastData = data.RoadDataList.Where(x => !x.IsCurvePoint()).LastOrDefault();
            RoadUtil.CalcPosAndRot(lastData, out pos, out rot);
            _Creator.Pos += (Vector2)(_Creator.Quat * (lastData.Pos + lastData.Rot * pos));
            _Creator.Quat = _Creator.Quat * lastData.Rot * rot;

            _Creator.IsCreating = false;
        }

        /// <summary>
        /// Builds the fixed level-up road. It is cloned so that setting SubType does not change the
        /// shared stage data, and all its posts are flagged as level-up posts, placed three frames
        /// apart.
        /// </summary>
        private IEnumerator CreateLevelupRoad(Queue queue)
        {
            _Creator.IsCreating = true;

            var data = _DataStageFixed.Stage.FirstOrDefault(x => x.Phase.String.Equals("levelup"));
            var road = (RoadData)data.RoadDataList[0].Clone();
            road.SubType = queue.CreateType == Queue.CreateTypeDef.LevelupRoadSwitch ? RoadSubType.LevelupSwitch : RoadSubType.Levelup;
            SetRoad(road, queue.Level, queue.Phase, _Creator.Pos, _Creator.Quat);
            yield return Observable.ReturnUnit().DelayFrame(5).ToYieldInstruction();

            for (int i = 0; i < data.PostDataList.Count; i++)
            {
                var post = data.PostDataList[i];
                SetPost(post, queue.Level, _Creator.Pos, _Creator.Quat, true);
                yield return Observable.ReturnUnit().DelayFrame(3).ToYieldInstruction();
            }

            Vector3 pos = Vector3.zero;
            Quaternion rot = Quaternion.identity;
            RoadUtil.CalcPosAndRot(road, out pos, out rot);
            var y = pos.y;
            // A switch road, used when the next level's width differs, ends 3.4 units further
            // along its local y than a plain level-up road.
            var adjustment = road.SubType == Define.RoadSubType.LevelupSwitch ? 3.4f : 0f;
            pos.y = y + adjustment;
            _Creator.Pos += (Vector2)(_Creator.Quat * (road.Pos + road.Rot * pos));
            _Creator.Quat = _Creator.Quat * road.Rot * rot;

            _Creator.IsCreating = false;
        }

        private IEnumerator CreateBgObject(Queue queue)
        {
            // The cursor is copied before the first yield, which still runs inside the caller's
            // StartCoroutine, so Create's later cursor advance does not shift this background.
            var pos = _Creator.Pos; 
            var rot = _Creator.Quat;

            // Phase-specific objects come from the main data first and then from the fixed data;
            // if neither has the phase, the stage gets no background.
            var data = _DataBgObject.BgObjects.FirstOrDefault(x => x.Phase.Equals(queue.Phase)) ?? _DataBgObjectFixed.BgObjects.FirstOrDefault(x => x.Phase.Equals(queue.Phase));
            if (data == null) yield break;

            yield return null;

            foreach (var x in data.BgObjectList)
            {
                _BgObjectPooler.Activate(obj =>
                    {
                        var info = new BgObjectInfo
                        {
                            Bg = x,
                            Object = obj.gameObject,
                            Pos = pos,
                            Quat = rot,
                            Level = queue.Level,
                        };
                        obj.transform.SetParent(this.transform);

                        return info;
                    });

                yield return Observable.ReturnUnit().DelayFrame(3).ToYieldInstruction();
            }
        }

        /// <summary>
        /// Places the first straight road at the origin with a level 0 placeholder and a null
        /// phase, adds the background for the start phase, then moves the cursor to the road's far
        /// end. x stays at the zero set by Reset.
        /// </summary>
        private IEnumerator CreateFirstStraight()
        {
            var data = _DataStageFixed.Stage.FirstOrDefault(x => x.Phase.String.Equals("start"));
            var road = data.RoadDataList[0];
            var level = new LevelData { Lv = 0 };

            _Creator.IsCreating = true;

            SetRoad(road, level, null, Vector2.zero, Quaternion.identity);

            StartCoroutine(CreateBgObject(new Queue { Phase = new PhaseData { Phase = Phase.Front, String = "start", ID = 0 }, Level = level }));

            yield return null;
            // Example: a road at y 2 with length 10 leaves the cursor at y 12.
            _Creator.Pos.y = road.Pos.y + road.Length;
            _Creator.IsCreating = false;
        }

        /// <summary>
        /// Queues the next stage for the current level and, after that level's last stage, a
        /// level-up road. With PhaseFrontNum 3, calls 1 to 3 pick front phases and call 4 picks a
        /// second phase. The count then resets to 0, StageLv rises (capped at the highest Lv in the
        /// data) and a level-up request follows.
        /// </summary>
        protected virtual void SetRoadQueue()
        {
            var level = _DataLevel.Levels.FirstOrDefault(x => x.Lv == _Creator.StageLv);

            PhaseData phase = null;
            _Creator.CreateCount++;
            // On the first stage of each level, while the config's IsTutorial is false, the front
            // phase equal to _TutorialFhase is chosen; this applies to every level because
            // CreateCount restarts.
            if( _Creator.CreateCount == 1 && !SaveManager.Instance.Config.IsTutorial )
            {
                phase = level.PhaseFront.FirstOrDefault(x => x.Equals(_TutorialFhase));
            }
            else
            if ( _Creator.CreateCount <= level.PhaseFrontNum)
            {
                // Ordering by fresh Guids shuffles the list, so First returns a random phase.
                phase = level.PhaseFront.OrderBy(_ => Guid.NewGuid()).First();
            }
            else
            {
                phase = level.PhaseSecond.OrderBy(_ => Guid.NewGuid()).First();
            }
            _Creator.Queue.Add(new Queue(){ Phase = phase, Level = level.Copy()});

            if (_Creator.CreateCount == level.PhaseFrontNum + 1)
            {
                _Creator.CreateCount = 0;
                _Creator.StageLv = Mathf.Min(_Creator.StageLv + 1, _DataLevel.Levels.Max(x => x.Lv));
                var nextlevel = _DataLevel.Levels.FirstOrDefault(x => x.Lv == _Creator.StageLv);
                // The same width gives a plain level-up road; a width change needs the switch
                // variant, which moves the cursor further.
                var type = level.Width == nextlevel.Width ? Queue.CreateTypeDef.LevelupRoad : Queue.CreateTypeDef.LevelupRoadSwitch;
                _Creator.Queue.Add(new Queue() { CreateType = type, Level = nextlevel });
            }
        }

        /// <summary>
        /// Road numbers are taken from _Creator.RoadNo inside the pooler's activation callback.
        /// Pieces are parented under this stage, which lets GetContinuePoint find them among its
        /// children.
        /// </summary>
        protected void SetRoad(RoadData data, LevelData level, PhaseData phase, Vector2 pos, Quaternion rot)
        {
            var pooler = _PoolerClass[(int)data.RoadType].Pooler;
            pooler.Activate(road =>
            {
                var info = new RoadInfo
                {
                    No = _Creator.RoadNo++,
                    Road = data,
                    Level = level,
                    Phase = phase,
                    Object = road.gameObject,
                    Pos = pos,
                    Quat = rot,
                };
                road.transform.SetParent(this.transform);

                return info;
            });
        }

        /// <summary>
        /// Level-up posts take the number of the last regular post, PostNo - 1, without advancing
        /// PostNo, so scoring treats them as that post.
        /// </summary>
        private void SetPost(PostData data, LevelData level, Vector2 pos, Quaternion rot, bool isLevelup = false)
        {
            _PostPooler.Activate(post =>
            {
                var info = new PostInfo
                {
                    No = isLevelup ? _Creator.PostNo - 1 : _Creator.PostNo++,
                    Post = data,
                    Level = level,
                    Object = post.gameObject,
                    Pos = pos,
                    Quat = rot,
                    IsLevelup = isLevelup,
                };
                post.transform.SetParent(this.transform);

                return info;
            });
        }

        /// <summary>
        /// Finds the first straight or level-up road numbered roadNo or later and projects p onto
        /// its centre line, which runs from its position along its rotated up axis for its Length.
        /// Returns that point with the road's z angle.
        /// </summary>
        public Param2<Vector2, float> GetContinuePoint(int roadNo, Vector2 p)
        {
            var road = GetComponentsInChildren<Road>().Where(x => x.RoadInfo.No >= roadNo).Where(x=>x.RoadInfo.Road.RoadType == RoadType.Straight || x.RoadInfo.Road.RoadType == RoadType.Levelup).OrderBy(x => x.RoadInfo.No).FirstOrDefault();
            var startpos = road.transform.position;
            var endpos = startpos + road.transform.rotation * (Vector3)Vector2.up * road.RoadInfo.Road.Length;

            var pos = RoadUtil.NearestPointOnLine(p, startpos, endpos);
            var angle = road.transform.rotation.eulerAngles.z;

            return new UnityGame.Utility.Param2<Vector2, float>(pos, angle);
        }

        /// <summary>
        /// Emits only after something has subscribed through OnRoadStream, because the subject is
        /// created lazily there.
        /// </summary>
        public void SetRoadNo(int no) => _RoadStream?.OnNext(no);
        public IObservable<int> OnRoadStream() => _RoadStream ?? (_RoadStream = new Subject<int>());

        /// <summary>
        /// Returns the first registered curve point, in registration order, within 5 units of pos
        /// (squared distance under 25), or null when none is that close.
        /// </summary>
        public RoadInfo GetValidCurvePointNearest(Vector2 pos)
        {
            return _Creator.CurvePoint
                .Where(x => x.Road.RoadType == RoadType.CurvePoint)
                .Where(x =>Vector2.SqrMagnitude(pos - (Vector2)x.Object.transform.position) < 25f)
                .FirstOrDefault();
        }

        public void AddCurvePoint(RoadInfo info) => _Creator.CurvePoint.Add(info);
        public void RemoveCurvePoint(RoadInfo info) => _Creator.CurvePoint.Remove(info);

        /// <summary>
        /// Reports the count of passed posts, so finishing post 0 emits 1; as with roads, nothing
        /// is emitted before OnPostStream has created the subject.
        /// </summary>
        public void DonePost(int no) => _PostStream?.OnNext(no + 1);
        public IObservable<int> OnPostStream() => _PostStream ?? (_PostStream = new Subject<int>());

        /// <summary>
        /// Session coins are kept as a float, but only whole units crossed are credited to the
        /// save: going from 2.6 to 3.3 credits 1. The save is written on every call, even when
        /// nothing was credited.
        /// </summary>
        private void AddCoin(float amount)
        {
            var prev = _CoinStream.Value;
            _CoinStream.Value += amount;

            var diff = (int)_CoinStream.Value - (int)prev;
            if( diff > 0)
            {
                UnityGame.App.Manager.SaveManager.Instance.Coin += diff;
            }
            UnityGame.App.Manager.SaveManager.Instance.Save();
        }

        public void AddCoinPost(LevelData lv)
        {
            // During fever, the level's coin value is multiplied by FeverCoinRate.
            var amount = lv.Coin * (_FeverStream.Value ? lv.FeverCoinRate : 1f);
            AddCoin(amount);
        }

        /// <summary>
        /// Doubles the session total: 12.5 becomes 25, and 25 - 12 = 13 coins are credited.
        /// </summary>
        public void AddCoinAds() => AddCoin(_CoinStream.Value);

        public IObservable<float> OnCoinStream() => _CoinStream ?? (_CoinStream = new ReactiveProperty<float>());

        /// <summary>
        /// Reads _GameStatusStream without creating it, so OnGameStatusStream must have been called
        /// first.
        /// </summary>
        public void SetGameStatus(GameStatus status) => _GameStatusStream.Value = status;
        public IObservable<GameStatus> OnGameStatusStream() => _GameStatusStream ?? (_GameStatusStream = new ReactiveProperty<GameStatus>());

        public void SetFever(bool isFever) => _FeverStream.Value = isFever;
        public IObservable<bool> OnFeverStream() => _FeverStream ?? (_FeverStream = new ReactiveProperty<bool>());

        public void SetLevelup(bool isLevelup) => _LevelupStream.Value = isLevelup;
        public IObservable<bool> OnLevelupStream() => _LevelupStream ?? (_LevelupStream = new ReactiveProperty<bool>());
    }
}
