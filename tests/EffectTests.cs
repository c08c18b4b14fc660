/*
 * Builds one object per shine effect, steps frames and decodes the packed UV channel read back
 * from the mesh or from the Image's built vertices. Expected values are written as sums of digits
 * times powers of Six and Twelve, so each field can be read off.
 */
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App.Effect;
using Xunit;

// The shine effects pack (position, softness, width, brightness) into 6 bits each and
// (timer, highlight) into 12 bits each, written into the mesh every frame.
public class EffectTests : HostTest
{
    /// <summary>
    /// These are the place values of one 6-bit field (64) and one 12-bit field (4096).
    /// </summary>
    const float Six = 1 << 6, Twelve = 1 << 12;

    [Fact]
    public void Shiny_PacksRotatedPositionAndAWrappingTimerIntoUv2EachFrame()
    {
        MeshFilter filter = null;
        T.Scene(() =>
        {
            var go = Build.Obj("Shine");
            go.Add<MeshRenderer>();
            filter = go.Add<MeshFilter>();
            var sprite = Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f), 4f);
            go.Add<Shiny>("_MainTex", sprite, "_Rotation", 90f, "_Width", 0.5f, "_Softness", 0.25f, "_Brightness", 1f, "_Highlight", 0.5f);
        });
        Host.Step(0);
        Host.Step(0.25f);

        // Quad from -2 to 2 turned 90 degrees about (0.5, 0.5): across-sweep = x, clamped to 0..1.
        var rest = 15 * Six + 31 * Six * Six + 63 * Six * Six * Six;
        // The position digit is 0 at x = -2 and 63 at x = 2; 15, 31 and 63 are 0.25, 0.5 and 1
        // times 63, rounded down.
        var x = new[] { rest, rest, rest + 63, rest + 63 };
        // 1023 is 0.25 × 4095 rounded down, the time stepped so far; 2047 is the highlight 0.5
        // scaled the same way.
        var y = 2047 * Twelve + 1023;
        Assert.Equal(x, filter.sharedMesh.uv2.Select(v => v.x));
        Assert.All(filter.sharedMesh.uv2, v => Assert.Equal(y, v.y));

        // One more second leaves y unchanged, so the timer has wrapped.
        T.Steps(4, 0.25f);
        Assert.All(filter.sharedMesh.uv2, v => Assert.Equal(y, v.y));
    }

    [Fact]
    public void ShinyUI_PacksRectPositionAndClampedTimerIntoUv1AndWrapsAfterTheInterval()
    {
        Image image = null;
        T.Scene(() =>
        {
            image = Build.Ui("Shine", null).Add<Image>();
            image.gameObject.Add<ShinyUI>("_Speed", 2f, "_Interval", 1f, "_Width", 1f, "_Softness", 1f, "_Brightness", 1f, "_Highlight", 1f);
        });
        Host.Step(0);
        float[] Y() => image.builtVertices.Select(v => v.uv1.y).ToArray();

        Host.Step(0.25f);
        var rest = 63 * Six + 63 * Six * Six + 63 * Six * Six * Six;
        Assert.Equal(new[] { rest, rest + 63, rest + 63, rest }, image.builtVertices.Select(v => v.uv1.x));
        // These values fit a timer of elapsed time × speed 2, held at 1 and restarting every 1 s
        // interval: 0.25 s gives 0.5, stored as 2047.
        Assert.All(Y(), y => Assert.Equal(4095 * Twelve + 2047, y));

        T.Steps(2, 0.25f);
        Assert.All(Y(), y => Assert.Equal(4095 * Twelve + 4095, y));

        T.Steps(2, 0.25f);
        // At 1.25 s a new interval has begun, so the timer is back at 0.5.
        Assert.All(Y(), y => Assert.Equal(4095 * Twelve + 2047, y));
    }
}
