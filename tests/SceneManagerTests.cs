/*
 * Registers a "Sub" scene and loads "Main", which holds the SceneManager. Each scene has a root
 * with a camera, an EventSystem and a Base. The internal _StreamScene events and the public
 * OnChangeScene events are recorded as strings. The tests check their order and timing through
 * Change and Back.
 */
using System.Collections.Generic;
using Example;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityGame.App.Manager;
using UnityGame.App.Scene;
using Xunit;
using Scenes = UnityEngine.SceneManagement.SceneManager;

// Two scenes with the game's scene Base: "Main" holds the manager, "Sub" fades with a CanvasGroup.
public class SceneManagerTests : HostTest
{
    readonly List<string> _Events = new List<string>();
    readonly List<string> _Changes = new List<string>();
    SceneManager _Manager;
    GameObject _MainChild;
    EventSystem _SubInput;

    /// <summary>
    /// The camera object is the root's first child.
    /// </summary>
    static GameObject SceneRoot(out EventSystem input)
    {
        var root = Build.Obj("Root");
        Build.Obj("Camera", root).Add<Camera>();
        input = Build.Obj("Input", root).Add<EventSystem>();
        return root;
    }

    void Load()
    {
        // Sub is only registered here and is loaded when Change asks for it.
        Host.RegisterScene("Sub", () =>
        {
            var root = SceneRoot(out _SubInput);
            Build.Ui("Canvas", root).Add<Canvas>().gameObject.Add<CanvasGroup>();
            root.Add<Base>();
        });
        T.Scene(() =>
        {
            _Manager = Build.Obj("Managers").Add<SceneManager>();
            var root = SceneRoot(out _);
            // Main's camera object shows whether Main is hidden.
            _MainChild = root.transform.GetChild(0).gameObject;
            root.Add<Base>();
        }, "Main");
        // Loaded events also carry the priority.
        T.Get<Subject<SceneParam>>(_Manager, "_StreamScene").Subscribe(x => _Events.Add(x.Event + " " + x.Name + (x.Event == SceneEvent.Loaded ? " " + x.Priority : "")));
        _Manager.OnChangeScene().Subscribe(x => _Changes.Add(x.Event + " " + x.Name));
    }

    [Fact]
    public void Change_LoadsTheSceneAdditivelyAndShowsItAfterItsFade()
    {
        Load();
        _Manager.Change("Sub");
        // PreLoad is raised during the Change call, before any frame.
        Assert.Equal(new[] { "PreLoad Sub" }, _Events);
        T.Steps(3);
        // Sub is loaded within 3 frames with priority 2, and its input stays off until it has
        // shown.
        Assert.Equal(new[] { "PreLoad Sub", "Loaded Sub 2" }, _Events);
        Assert.False(_SubInput.enabled);
        T.Run(0.55f);
        Assert.Equal(new[] { "PreLoad Sub", "Loaded Sub 2", "Showed Sub" }, _Events);
        // OnChangeScene passes on Showed but not PreLoad or Loaded.
        Assert.Equal(new[] { "Showed Sub" }, _Changes);
        Assert.True(_SubInput.enabled);
        // Main's camera object is turned off while both scenes stay loaded.
        Assert.False(_MainChild.activeSelf);
        Assert.Equal(2, Scenes.sceneCount);
        Assert.Equal("Sub", _Manager.ActiveName);
    }

    [Fact]
    public void Back_HidesTheScenesAboveThePreviousOneThenUnloadsThem()
    {
        Load();
        _Manager.Change("Sub");
        T.Run(0.7f);
        _Events.Clear();
        _Changes.Clear();

        _Manager.Back();
        // Back raises Hide for Main at once and turns its camera object back on.
        Assert.Equal(new[] { "Hide Main" }, _Events);
        Assert.True(_MainChild.activeSelf);
        T.Run(0.3f);
        // Hidden comes only after 0.3 s to 0.6 s, and by then Sub is unloaded.
        Assert.Empty(_Changes);
        T.Run(0.3f);
        Assert.Equal(new[] { "Hide Main", "Hidden Main" }, _Events);
        Assert.Equal(new[] { "Hidden Main" }, _Changes);
        Assert.False(Scenes.GetSceneByName("Sub").isLoaded);
        Assert.False(_Manager.IsExist("Sub"));

        _Manager.Back();
        // With only Main left, Back raises no events.
        Assert.Equal(2, _Events.Count);
    }
}
