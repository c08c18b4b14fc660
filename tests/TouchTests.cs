/*
 * Drives a hosted scene with simulated mouse presses to check the double-press detectors. Each
 * test builds its objects, steps one frame, subscribes lists to the down and up streams, then
 * presses and compares what those lists recorded.
 */
using System.Collections.Generic;
using System.Threading;
using Example;
using UniRx;
using UnityEngine;
using UnityGame.Touch;
using Xunit;

// DoubleClick and DoubleTouch2D time presses by the wall clock (UniRx's TimeInterval), so the
// first press of a pair waits past the 0.3 s gap and the second follows at once.
public class TouchTests : HostTest
{
    static readonly Vector3 Centre = new Vector3(540, 960, 0);
    static readonly Vector3 Corner = new Vector3(10, 10, 0);

    /// <summary>
    /// One press is a down frame then an up frame; a 350 ms sleep first puts it past the pairing
    /// gap, so it can only open a new pair.
    /// </summary>
    static void Press(Vector3 at, bool slow = false)
    {
        if (slow)
        {
            Thread.Sleep(350);
        }
        Host.SetMouse(true, at);
        Host.Step(1 / 60f);
        Host.SetMouse(false, at);
        Host.Step(1 / 60f);
    }

    [Fact]
    public void DoubleClick_FiresOnlyOnAQuickSecondPressAfterAPause()
    {
        DoubleClick dc = null;
        T.Scene(() => dc = Build.Obj("Touch").Add<DoubleClick>());
        T.Steps(1);
        var down = new List<Vector3>();
        var up = new List<Vector3>();
        dc.OnDoubleClickDown().Subscribe(down.Add);
        dc.OnDoubleClickUp().Subscribe(up.Add);

        // A pause, then a quick press: exactly one double is reported, at the second press's
        // position.
        Press(Corner, slow: true);
        Press(Centre);
        Assert.Equal(new[] { Centre }, down);
        Assert.Equal(new[] { Centre }, up);

        // None of these adds an entry: the quick one follows a finished pair and each slow one
        // comes too late.
        Press(Corner);
        Press(Corner, slow: true);
        Press(Corner, slow: true);
        Assert.Single(down);
        Assert.Single(up);
    }

    [Fact]
    public void DoubleTouch2D_CountsOnlyTouchesOnItsColliderAndUpOnlyAfterADoubleDown()
    {
        DoubleTouch2D touch = null;
        T.Scene(() =>
        {
            // The 2 by 2 collider at the origin is what presses must hit to count.
            Build.Obj("Camera", tag: "MainCamera").Add<Camera>().transform.position = new Vector3(0, 0, -10);
            var target = Build.Obj("Target");
            target.Add<BoxCollider2D>().size = new Vector2(2, 2);
            touch = target.Add<DoubleTouch2D>();
        });
        T.Steps(1);
        var down = new List<Vector3>();
        var up = new List<Vector3>();
        touch.OnDoubleTouchDown().Subscribe(down.Add);
        touch.OnDoubleTouchUp().Subscribe(up.Add);

        // Downs off the object, ups on it: a double up without a double down.
        Thread.Sleep(350);
        for (var i = 0; i < 2; i++)
        {
            Host.SetMouse(true, Corner);
            Host.Step(1 / 60f);
            Host.SetMouse(false, Centre);
            Host.Step(1 / 60f);
        }
        Assert.Empty(down);
        Assert.Empty(up);

        Press(Centre, slow: true);
        // The corner press misses the collider and is skipped, so the two centre presses still
        // pair.
        Press(Corner);
        Press(Centre);
        // The value recorded here is Vector3.zero, not the press position.
        Assert.Equal(new[] { Vector3.zero }, down);
        Assert.Equal(new[] { Vector3.zero }, up);
    }
}
