using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Example;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App.Game;
using UnityGame.App.Game.Player;
using UnityGame.App.Manager;
using UnityGame.App.Presenter;
using UnityGame.Core.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Every test starts on a wiped engine and ends asserting that no script threw.
public abstract class HostTest : IDisposable
{
    readonly string _SaveDir = Directory.CreateTempSubdirectory("tests-").FullName;

    protected HostTest()
    {
        Host.Reset();
        Host.ResourcesFolder = Path.Combine(T.Root, "src", "Resources");
        Host.PersistentDataPath = _SaveDir;
    }

    public void Dispose()
    {
        Directory.Delete(_SaveDir, true);
        Assert.Empty(Host.Exceptions);
    }
}

// The example's Runner on the test's save folder: Runner.Boot loads Init, frames go at the fixed
// step, input and taps go through Runner.Do; the stand-ins' lines are caught in Log.
public abstract class RunnerTest : HostTest, IDisposable
{
    readonly TextWriter _Console = Console.Out;
    readonly StringWriter _Log = new StringWriter();
    protected readonly Runner _R;
    protected readonly string _Dir;
    protected int _F0;

    protected RunnerTest()
    {
        _Dir = Host.PersistentDataPath;
        Console.SetOut(_Log);
        _R = new Runner { Out = _Log };
    }

    public new void Dispose()
    {
        Console.SetOut(_Console);
        base.Dispose();
    }

    protected static SaveManager Save => SaveManager.Instance;
    protected static Stage Stage => Object.FindObjectOfType<Stage>();
    protected static Provider Car => Object.FindObjectOfType<Provider>();
    protected static C Find<C>() where C : Component => Object.FindObjectOfType<C>();
    protected static bool Shown<P>() where P : UIBase => T.Get<GameObject>(Find<P>(), "_UI").activeSelf;
    protected static string Text<P>(string field) where P : Component => T.Get<Text>(Find<P>(), field).text;

    protected string Log => _Log.ToString();
    protected int Said(string text) => _R.Lines.Count(x => x.Contains(text));

    // Boots on the save folder (a boot wipes the engine, so the last one must have gone clean),
    // paced as the program starts, and runs two frames: Init loads Game, then Game's objects start.
    protected void Boot(SystemLanguage language = SystemLanguage.English, bool promotion = false)
    {
        Assert.Empty(Host.Exceptions);
        _R.RealTime = true;
        _R.Boot(_Dir, language, promotion);
        _R.Step();
        _R.Step();
    }

    // Saves a later start (today's login bonus taken, the tutorial done or not), then boots on it.
    protected void Seed(bool tutorial = true)
    {
        Save.Config.IsTutorial = tutorial;
        Save.Game.LoginbonusTicks = DateTime.Now.Ticks;
        Save.Save();
        Boot();
    }

    protected void Until(Func<bool> done, float most = 12)
    {
        var end = _R.Now + most;
        while (!done())
        {
            Assert.True(_R.Now < end, "timed out; last lines:\n" + string.Join("\n", _R.Lines.TakeLast(15)));
            _R.Step();
        }
    }

    // Runs until the frame so many after play began (60 a second), then carries out the command.
    protected void At(int frame, string command = null)
    {
        while (Time.frameCount < _F0 + frame)
        {
            _R.Step();
        }
        if (command != null)
        {
            _R.Do(command);
        }
    }

    // Taps Start on the title menu and runs until play begins; from there on nothing waits on
    // the wall clock (only Top's start delay and click throttles do), so frames run unpaced.
    protected void Play()
    {
        Until(() => Shown<Top>());
        _R.Do("click Start");
        Until(() => Said("stage: Game (") > 0);
        _F0 = Time.frameCount;
        _R.RealTime = false;
    }

    // Hold and release frames of four drifts, each in the middle of its window: the first three
    // perfect (fever), the fourth before the level-up road.
    protected static readonly int[] Drifts = { 241, 296, 361, 408, 547, 584, 661, 696 };

    protected void Drive(int drifts)
    {
        for (var i = 0; i < drifts * 2; i++)
        {
            At(Drifts[i], i % 2 == 0 ? "hold" : "release");
        }
    }
}

public static class T
{
    public static readonly string Root = Path.GetDirectoryName(Dir());

    static string Dir([CallerFilePath] string file = "") => Path.GetDirectoryName(file);

    // Loads a one-scene build list inside a frame, as the game loads its scenes; objects made in
    // build get Awake/OnEnable after it returns, Start on the next step.
    public static void Scene(Action build, string name = "T")
    {
        Host.RegisterScene(name, build);
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(name);
        Host.Step(0);
    }

    public static void Steps(int n, float dt = 1 / 60f)
    {
        for (var i = 0; i < n; i++)
        {
            Host.Step(dt);
        }
    }

    public static void Run(float seconds, float dt = 1 / 60f) => Steps(Mathf.CeilToInt(seconds / dt), dt);

    // What the service stand-ins print while the action runs.
    public static string Out(Action action)
    {
        var old = Console.Out;
        var w = new StringWriter();
        Console.SetOut(w);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(old);
        }
        return w.ToString();
    }

    // Presses a button as the event system would: only when it is active and interactable.
    public static void Click(Button button) => button.OnPointerClick(null);

    public static V Get<V>(object target, string field) => (V)Build.Get(target, field);
}

// A time server on a free loopback port: answers every ask with the body, or never answers.
public sealed class TimeServer : IDisposable
{
    readonly TcpListener _Listener = new TcpListener(IPAddress.Loopback, 0);
    readonly List<TcpClient> _Held = new List<TcpClient>();

    public TimeServer(string body)
    {
        _Listener.Start();
        Url = "http://127.0.0.1:" + ((IPEndPoint)_Listener.LocalEndpoint).Port + "/";
        Task.Run(async () =>
        {
            try
            {
                while (true)
                {
                    var client = await _Listener.AcceptTcpClientAsync();
                    lock (_Held)
                    {
                        _Held.Add(client);
                    }
                    if (body != null)
                    {
                        var stream = client.GetStream();
                        var ask = await stream.ReadAsync(new byte[4096]); // read, not parsed
                        var answer = "HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body;
                        await stream.WriteAsync(Encoding.ASCII.GetBytes(answer));
                        client.Close();
                    }
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                // The listener stopped.
            }
        });
    }

    public string Url { get; }

    public void Dispose()
    {
        _Listener.Stop();
        lock (_Held)
        {
            _Held.ForEach(x => x.Close());
        }
    }
}
