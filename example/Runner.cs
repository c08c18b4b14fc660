using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityGame.App;
using UnityGame.App.Effect;
using UnityGame.App.Game;
using UnityGame.App.Game.Player;
using UnityGame.App.Manager;
using UnityGame.App.Presenter;
using UnityGame.Core.UI;
using UnityGame.Utility;
using Camera = UnityEngine.Camera;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

namespace Example
{
    /// <summary>
    /// Runs the game as its host: boots the engine stand-in on the build list, feeds input, runs
    /// frames at a fixed step and prints one line per thing that happens.
    /// </summary>
    public class Runner
    {
        /// <summary>
        /// 60 frames per second, about 16.7 ms of game time per frame.
        /// </summary>
        public const float Dt = 1f / 60f;

        /// <summary>
        /// Static so the time server is started once per process and reused by every later Boot.
        /// Zero means it has not been started yet.
        /// </summary>
        private static int s_NictPort;

        /// <summary>
        /// Objects already subscribed to, so Hook never attaches to the same one twice.
        /// </summary>
        private readonly HashSet<object> _Hooked = new HashSet<object>();
        /// <summary>
        /// A getter returning null means the watched object is gone. That value is neither logged
        /// nor stored.
        /// </summary>
        private readonly List<(string Label, Func<string> Value)> _Watches = new List<(string, Func<string>)>();
        /// <summary>
        /// Keyed by label and index, so watches that share a label keep separate last values.
        /// </summary>
        private readonly Dictionary<(string, int), string> _Last = new Dictionary<(string, int), string>();
        /// <summary>
        /// The last RoadInfo seen for each live piece. A different one means the piece was reused.
        /// </summary>
        private readonly Dictionary<Road, RoadInfo> _Roads = new Dictionary<Road, RoadInfo>();
        private readonly HashSet<string> _Loaded = new HashSet<string>();
        /// <summary>
        /// Index of the next Host exception not yet logged.
        /// </summary>
        private int _Exceptions;
        private float _PeakSpeed, _PeakSize;
        /// <summary>
        /// Set only while a levelup is on. The peaks are sampled from it.
        /// </summary>
        private Provider _Levelup;

        /// <summary>Script time: the host's own clock, one fixed step per frame, whatever Time.timeScale is.</summary>
        public float Now { get; private set; }

        /// <summary>
        /// Keeps frames in step with the wall clock, as Unity's do: UniRx's Delay and TimeInterval
        /// measure real time (Scheduler.Now), so a run faster than real time would stretch them.
        /// </summary>
        public bool RealTime { get; set; } = true;

        private readonly System.Diagnostics.Stopwatch _Clock = new System.Diagnostics.Stopwatch();
        private double _FrameStart;

        /// <summary>Where the lines go (the stand-ins print to the console themselves).</summary>
        public TextWriter Out { get; set; } = Console.Out;

        /// <summary>Every line printed so far.</summary>
        public List<string> Lines { get; } = new List<string>();

        /// <summary>
        /// Wipes the engine, points it at the save folder, the language, src/Resources and the local
        /// time server, registers the prefabs and the build list and loads scene 0 (Init), or the
        /// Promotion scene instead.
        /// </summary>
        public void Boot(string saveDir, SystemLanguage language = SystemLanguage.English, bool promotion = false)
        {
            // Engine state goes first, then the runner's own, so a second Boot starts with no
            // subscriptions or watches left over.
            Host.Reset();
            _Hooked.Clear();
            _Watches.Clear();
            _Last.Clear();
            _Roads.Clear();
            _Loaded.Clear();
            _Exceptions = 0;
            // The folder must exist before its full path is handed out as the save location.
            Directory.CreateDirectory(saveDir);
            Host.PersistentDataPath = System.IO.Path.GetFullPath(saveDir);
            Host.SystemLanguage = language;
            Host.ResourcesFolder = FindResources();
            LayerMask.SetLayerName(Build.DeadLayer, "Dead");
            if (s_NictPort == 0)
            {
                s_NictPort = NictServer.Start(0);
            }
            GetTimeFromNICT.Url = $"http://127.0.0.1:{s_NictPort}/cgi-bin/json";
            // Prefabs first: Register fills the static prefab fields that scene objects refer to.
            Prefabs.Register();
            Scenes.Register();
            Now = 0;
            _Clock.Restart();
            // The first Step then waits only 0.05 × Dt, about 0.8 ms, less the time already spent
            // booting.
            _FrameStart = -Dt;
            var file = System.IO.Path.Combine(Host.PersistentDataPath, "save.dat");
            Log(File.Exists(file) ? $"save: {file} exists" : $"save: no save file in {Host.PersistentDataPath}");
            // The first value is stored silently, so only a later change, such as the file being
            // created, is logged.
            _Watches.Add(("save", () => File.Exists(file) ? $"{file} created" : "none"));
            SceneManager.LoadScene(promotion ? "Promotion" : "Init");
            // Logs the scene load at time 0 and hooks the objects it created.
            Poll();
        }

        /// <summary>src/Resources: found from the working folder upwards, else where the build saw it.</summary>
        public static string FindResources()
        {
            // Walks up to the drive root. A folder only counts if it holds src/Resources/Data.
            for (var dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
            {
                var path = System.IO.Path.Combine(dir.FullName, "src", "Resources");
                if (Directory.Exists(System.IO.Path.Combine(path, "Data")))
                {
                    return path;
                }
            }
            // The fallback is the "ResourcesFolder" assembly metadata. First throws if that
            // attribute is absent.
            return System.IO.Path.GetFullPath(typeof(Runner).Assembly.GetCustomAttributes<System.Reflection.AssemblyMetadataAttribute>()
                .First(x => x.Key == "ResourcesFolder").Value);
        }

        /// <summary>Runs one frame.</summary>
        public void Step()
        {
            // Each frame takes a little more than its step of wall-clock time, so over any stretch
            // the wall clock runs further than game time and the real-time operators end on time,
            // on the same frame in every run.
            var wait = _FrameStart + Dt * 1.05 - _Clock.Elapsed.TotalSeconds;
            // 1.05 × Dt is about 17.5 ms per frame, so 60 frames take about 1.05 s of wall clock
            // for 1 s of game time.
            if (RealTime && wait > 0)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
            // Taken after the sleep, so the frame's work counts toward the next wait. A frame
            // lasts 1.05 × Dt unless the work takes longer.
            _FrameStart = _Clock.Elapsed.TotalSeconds;
            // The frame's own time, so that what happens during it carries its stamp.
            Now += Dt;
            Host.Step(Dt);
            Poll();
        }

        /// <summary>Runs frames until the script time reaches <paramref name="time"/>.</summary>
        public void RunUntil(float time)
        {
            // The half-step margin absorbs float drift from summing 1/60: RunUntil(1) stops after
            // 60 steps. A time already passed runs nothing.
            while (Now + Dt / 2 < time)
            {
                Step();
            }
        }

        /// <summary>Runs an input script: "&lt;seconds&gt; hold|release|click &lt;button&gt;|pause|resume|screen" per line.</summary>
        public void Run(IEnumerable<string> lines)
        {
            foreach (var raw in lines)
            {
                // Text after '#' is dropped, and lines left blank are skipped.
                var line = raw.Split('#')[0].Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                // A null separator splits on whitespace. At most two parts, so the command keeps
                // its inner spaces, as in button names.
                var parts = line.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
                // Invariant culture, so '.' is the decimal mark whatever the machine's locale.
                RunUntil(float.Parse(parts[0], CultureInfo.InvariantCulture));
                // A time with no command passes "", which Do rejects as unknown.
                Do(parts.Length > 1 ? parts[1] : "");
            }
            Log("end of script");
        }

        /// <summary>Carries out one command at the current time.</summary>
        public void Do(string command)
        {
            var parts = command.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            switch (parts.Length > 0 ? parts[0] : "")
            {
                case "hold":
                    Log("input: hold");
                    Host.SetMouse(true, new Vector3(540, 960, 0));
                    break;
                case "release":
                    Log("input: release");
                    Host.SetMouse(false, new Vector3(540, 960, 0));
                    break;
                case "click":
                    Click(parts.Length > 1 ? parts[1].Trim() : "");
                    break;
                case "pause":
                    Log("input: pause");
                    Host.Pause(true);
                    break;
                case "resume":
                    Log("input: resume");
                    Host.Pause(false);
                    break;
                case "screen":
                    Log("screen:");
                    Screen().ForEach(x => Log("  " + x));
                    break;
                default:
                    throw new FormatException("unknown command: " + command);
            }
            // Polled here so the command's effects are logged with the same time stamp.
            Poll();
        }

        /// <summary>Clicks the first active and enabled button named so (its object name, the end of its path or its label), as a tap would.</summary>
        public void Click(string name)
        {
            // Walk order decides ties: the first match in hierarchy order wins. A label match uses
            // the first Text below the button.
            var button = Walk().Select(x => x.GetComponent<Button>())
                .FirstOrDefault(x => x != null && x.isActiveAndEnabled
                    && (x.name == name || Path(x.transform).EndsWith("/" + name) || x.GetComponentInChildren<Text>()?.text == name));
            if (button == null)
            {
                Log($"input: click {name}: no such button on screen");
                return;
            }
            // With no EventSystem, input is off. A non-interactable button is ignored, as a tap on
            // it would be.
            if (EventSystem.current == null || !button.IsInteractable())
            {
                Log($"input: click {name}: ignored ({(EventSystem.current == null ? "input off" : "not interactable")})");
                return;
            }
            Log($"input: click {name}");
            button.OnPointerClick(new PointerEventData(EventSystem.current));
        }

        /// <summary>
        /// What a player sees: every active Text, TextMesh and Button, in hierarchy order; and the
        /// localised images' sprites and the shine effects' sweep as their meshes hold it.
        /// </summary>
        public List<string> Screen()
        {
            var lines = new List<string>();
            // activeInHierarchy also skips the children of inactive parents.
            foreach (var go in Walk().Where(x => x.activeInHierarchy))
            {
                var button = go.GetComponent<Button>();
                if (button != null && button.enabled)
                {
                    lines.Add($"{Path(go.transform)}: button{(button.IsInteractable() ? "" : " (not interactable)")}");
                }
                var text = go.GetComponent<Text>();
                // Empty texts are skipped. Newlines are escaped to keep one line per entry.
                if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
                {
                    lines.Add($"{Path(go.transform)}: \"{text.text.Replace("\n", "\\n")}\"");
                }
                var mesh = go.GetComponent<TextMesh>();
                if (mesh != null && !string.IsNullOrEmpty(mesh.text))
                {
                    lines.Add($"{Path(go.transform)}: \"{mesh.text}\" (text mesh)");
                }
                if (go.GetComponent<ImageSetter>() != null)
                {
                    // A missing sprite leaves the name blank.
                    lines.Add($"{Path(go.transform)}: image {go.GetComponent<Image>().sprite?.name}");
                }
                // The sweep is the low 12 bits of the packed value (Shiny.PackToFloat).
                var uv = go.GetComponent<ShinyUI>() != null ? go.GetComponent<Graphic>().builtVertices.Select(x => x.uv1).FirstOrDefault()
                    : go.GetComponent<Shiny>() != null ? go.GetComponent<MeshFilter>().sharedMesh?.uv2?.FirstOrDefault() : null;
                if (uv != null)
                {
                    // For example, low bits of 2048 print as 2048 / 4095, about 0.50.
                    lines.Add($"{Path(go.transform)}: shine at {((int)uv.Value.y & 4095) / 4095f:0.00}");
                }
            }
            return lines;
        }

        /// <summary>Every object of the loaded scenes, depth first in hierarchy order.</summary>
        private static IEnumerable<GameObject> Walk()
        {
            // Scenes come in Scenes.Names order, not load order. Unloaded ones are skipped.
            foreach (var name in Scenes.Names)
            {
                var scene = SceneManager.GetSceneByName(name);
                if (!scene.isLoaded)
                {
                    continue;
                }
                foreach (var root in scene.GetRootGameObjects())
                {
                    foreach (var go in Below(root.transform))
                    {
                        yield return go;
                    }
                }
            }
        }

        private static IEnumerable<GameObject> Below(Transform t)
        {
            yield return t.gameObject;
            for (var i = 0; i < t.childCount; i++)
            {
                foreach (var go in Below(t.GetChild(i)))
                {
                    yield return go;
                }
            }
        }

        private static string Path(Transform t)
        {
            // The full path from the root, with names joined by '/'.
            return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
        }

        public void Log(string line)
        {
            // Stamped with script time to two decimals, in invariant culture.
            line = $"[{Now.ToString("0.00", CultureInfo.InvariantCulture)}] {line}";
            Lines.Add(line);
            Out.WriteLine(line);
        }

        private static string P(Vector3 v)
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0})", v.x, v.y);
        }

        private static string C(Color c)
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", c.r, c.g, c.b);
        }

        /// <summary>After each frame: scene loads, new objects to listen to, watched values, road pieces, exceptions.</summary>
        private void Poll()
        {
            foreach (var name in Scenes.Names)
            {
                // Only transitions are logged, so a scene that stays loaded is logged once.
                var loaded = SceneManager.GetSceneByName(name).isLoaded;
                if (loaded != _Loaded.Contains(name))
                {
                    Log($"scene: {name} {(loaded ? "loaded" : "unloaded")}");
                    if (loaded)
                    {
                        _Loaded.Add(name);
                    }
                    else
                    {
                        _Loaded.Remove(name);
                    }
                }
            }
            // Hook runs before the watches are read, so watches it adds record their baseline in
            // this same poll.
            Hook();
            for (var i = 0; i < _Watches.Count; i++)
            {
                var value = _Watches[i].Value();
                var key = (_Watches[i].Label, i);
                // On a new key, TryGetValue leaves last null, so the first value is stored
                // silently. A null value leaves the stored one untouched.
                if (value != null && (!_Last.TryGetValue(key, out var last) || last != value))
                {
                    // Watches labelled "hud" also log their first value.
                    if (last != null || _Watches[i].Label.StartsWith("hud"))
                    {
                        Log($"{_Watches[i].Label}: {value}");
                    }
                    _Last[key] = value;
                }
            }
            // Peaks are only sampled while a levelup is on.
            if (_Levelup != null && Camera.main != null)
            {
                _PeakSpeed = Mathf.Max(_PeakSpeed, _Levelup.Speed);
                _PeakSize = Mathf.Max(_PeakSize, Camera.main.orthographicSize);
            }
            PollRoads();
            // Logged in the order collected, with only the first line of the stack trace.
            while (_Exceptions < Host.Exceptions.Count)
            {
                var ex = Host.Exceptions[_Exceptions++];
                Log($"exception: {ex.GetType().Name}: {ex.Message} {ex.StackTrace?.Split('\n').FirstOrDefault()?.Trim()}");
            }
        }

        private void PollRoads()
        {
            // With no stage every tracked piece counts as recycled.
            var stage = UnityEngine.Object.FindObjectOfType<Stage>();
            var live = stage == null ? new Road[0] : stage.GetComponentsInChildren<Road>();
            foreach (var road in live)
            {
                if (!_Roads.TryGetValue(road, out var info) || info != road.RoadInfo)
                {
                    _Roads[road] = road.RoadInfo;
                    Log($"road: #{road.RoadInfo.No} {road.RoadInfo.Road.RoadType} laid at {P(road.transform.position)}");
                }
            }
            // Copied with ToList because entries are removed inside the loop.
            foreach (var road in _Roads.Keys.Where(x => !live.Contains(x)).ToList())
            {
                // A destroyed road compares equal to null and is dropped without a line.
                if (road != null)
                {
                    Log($"road: #{_Roads[road].No} recycled");
                }
                _Roads.Remove(road);
            }
        }

        private bool First(object o)
        {
            // HashSet.Add is false for an object already seen, and null is never recorded.
            return o != null && _Hooked.Add(o);
        }

        /// <summary>Listens to the game's own streams on objects not seen before.</summary>
        private void Hook()
        {
            var save = SaveManager.Instance;
            if (First(save))
            {
                Log($"save: loaded from {Host.PersistentDataPath}: best {save.Score}, coins {save.Coin}, tutorial done {save.Config.IsTutorial}, guid {(save.Game.Guid.Length > 0 ? "set" : "none")}");
                save.StreamCoin.Subscribe(x => Log($"coins: total {x}"));
                _Watches.Add(("achievements", () => string.Join(", ", save.Game.Acievements.Select(x => $"#{x.ID} {x.Status} {x.Count}"))));
                _Watches.Add(("skins", () => $"selected #{save.Game.SkinNo}; " + string.Join(", ", save.Game.Skins.Select(x => $"#{x.ID} {x.Status} {x.Count}"))));
                _Watches.Add(("login bonus", () => $"count {save.Game.LoginbonusCount}, day {new DateTime(save.Game.LoginbonusTicks):yyyy-MM-dd}"));
            }
            var sound = SoundManager.Instance;
            if (First(sound))
            {
                _Watches.Add(("sound", () => sound == null ? null : $"bgm {Build.Get(sound, "_IsBgm")}, se {Build.Get(sound, "_IsSe")} (saved bgm {save.Config.IsBgm}, se {save.Config.IsSe})"));
            }
            var scenes = UnityGame.App.Manager.SceneManager.Instance;
            if (First(scenes))
            {
                ((IObservable<SceneParam>)Build.Get(scenes, "_StreamScene"))?.Subscribe(x => Log($"scene event: {x.Event} {x.Name}"));
            }
            var stage = UnityEngine.Object.FindObjectOfType<Stage>();
            var prov = UnityEngine.Object.FindObjectOfType<Provider>();
            if (First(stage))
            {
                // prov is captured at hook time. If it was null, the car position is left out.
                stage.OnGameStatusStream().Subscribe(x => Log($"stage: {x}" + (prov != null ? $" (car at {P(prov.transform.position)})" : "")));
                stage.OnPostStream().Subscribe(x => Log($"post: score {x}"));
                stage.OnCoinStream().Subscribe(x => Log($"coins: run {x}"));
                // Skip(1) drops the first value delivered, so only changes after hooking are
                // logged.
                stage.OnFeverStream().Skip(1).Subscribe(x => Log($"fever: {(x ? "on" : "off")}"));
                stage.OnLevelupStream().Skip(1).Subscribe(x =>
                {
                    var cam = Camera.main;
                    _Levelup = x ? prov : null;
                    if (x)
                    {
                        // The peaks restart at each levelup so the off line reports this one only.
                        _PeakSpeed = _PeakSize = 0;
                        Log($"levelup: on (speed {prov.Speed:0.0}, camera size {cam.orthographicSize:0.00}, background {C(cam.backgroundColor)})");
                    }
                    else
                    {
                        Log($"levelup: off (peak speed {_PeakSpeed:0.0}, peak camera size {_PeakSize:0.00}, now speed {prov.Speed:0.0}, size {cam.orthographicSize:0.00}, background {C(cam.backgroundColor)})");
                    }
                });
            }
            if (First(prov))
            {
                prov.OnDriftStream.Skip(1).Subscribe(x => Log($"drift: {(x ? "on" : "off")} at {P(prov.transform.position)}"));
                prov.OnPerfectTurnStream.Subscribe(x => Log($"turn: {(x ? "perfect" : "not perfect")}"));
                // Starts at -1 so the first level is logged. Repeats of the same level are
                // filtered out.
                var lv = -1;
                prov.OnRoadInfoStream.Where(x => x != null && x.Level != null && x.Level.Lv != lv).Subscribe(x =>
                {
                    lv = x.Level.Lv;
                    Log($"level: {lv} (speed rate {x.Level.SpeedRate})");
                });
                _Watches.Add(("time", () => Time.timeScale == 0 ? "paused" : "running"));
            }
            // Where(First) picks only popups not seen before, and marks them seen.
            foreach (var popup in UnityEngine.Object.FindObjectsOfType<UIBase>().Where(First))
            {
                var name = popup.GetType().Name;
                popup.OnOpen().Subscribe(_ => Log($"popup: {name} opened"));
                popup.OnClose().Subscribe(_ => Log($"popup: {name} closed"));
            }
            foreach (var badge in UnityEngine.Object.FindObjectsOfType<AchievementBadge>().Cast<Component>()
                .Concat(UnityEngine.Object.FindObjectsOfType<SkinBadge>()).Where(First))
            {
                var image = badge.GetComponent<Image>();
                // The parent's name tells the badges apart. The "hud" prefix logs the first state
                // too.
                _Watches.Add(($"hud badge {badge.transform.parent.name}", () => image == null ? null : image.enabled ? "shown" : "hidden"));
            }
            foreach (var coins in UnityEngine.Object.FindObjectsOfType<CoinPresenter>().Where(First))
            {
                var text = coins.GetComponent<Text>();
                _Watches.Add(("hud coins", () => text == null ? null : text.text));
            }
            foreach (var perfect in UnityEngine.Object.FindObjectsOfType<PerfectPresenter>().Where(First))
            {
                var text = perfect.GetComponentInChildren<Text>();
                _Watches.Add(("hud combo", () => text == null ? null : text.enabled ? text.text : "(hidden)"));
            }
            foreach (var tutorial in UnityEngine.Object.FindObjectsOfType<UnityGame.App.Presenter.Tutorial>().Where(First))
            {
                // The list is read once and captured. Its contents are read on every poll.
                var texts = (List<GameObject>)Build.Get(tutorial, "_Texts");
                _Watches.Add(("hud tutorial", () => tutorial == null ? null
                    : texts.Where(x => x != null && x.activeInHierarchy).Select(x => x.GetComponent<Text>().text).FirstOrDefault() ?? "(none)"));
            }
            foreach (var high in UnityEngine.Object.FindObjectsOfType<HighScore>().Where(First))
            {
                var marker = (GameObject)Build.Get(high, "_Marker");
                // Read once when hooked. A destroyed marker turns the watch silent.
                _Watches.Add(("high-score marker", () => marker == null ? null : marker.activeInHierarchy ? "at " + P(marker.transform.position) : "hidden"));
            }
            // Keyed on its Text: the popup loop above has already seen the ContinueCount itself.
            foreach (var text in UnityEngine.Object.FindObjectsOfType<ContinueCount>().Select(x => (Text)Build.Get(x, "_Text")).Where(First))
            {
                _Watches.Add(("hud continue count", () => text == null ? null : text.gameObject.activeInHierarchy ? text.text : "(hidden)"));
            }
        }
    }
}
