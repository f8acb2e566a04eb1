/*
 * Tests of Backdrop on a scene that Build creates fresh: a 1000x600 screen, a camera tagged
 * MainCamera with a PixelPerfectCamera, and a SpriteRenderer showing a 64x32 sprite named
 * world1_floor at one pixel per unit. Build then adds Backdrop, passing any field values through
 * Host.Add, and steps the host once before returning. The tests read position, scale, UV channels
 * and colour back from the renderer.
 */
using TorvaLix;
using UnityEngine;
using UnityEngine.Rendering;
using UnityStandIn;
using Xunit;

public class BackdropTests
{
    /// <summary>A 1000x600 screen: the pixel perfect camera shows 500x300 half-extents at one pixel per unit.</summary>
    private static SpriteRenderer Build(SpriteDrawMode drawMode, object fields = null)
    {
        Host.Reset();
        Screen.width = 1000;
        Screen.height = 600;
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        Host.Add<Camera>(camera);
        Host.Add<PixelPerfectCamera>(camera);
        var sprite = Sprite.Create(new Texture2D(64, 32), new Rect(0, 0, 64, 32), new Vector2(0.5f, 0.5f), 1);
        sprite.name = "world1_floor";
        var go = new GameObject("Backdrop");
        var renderer = Host.Add<SpriteRenderer>(go);
        renderer.sprite = sprite;
        renderer.drawMode = drawMode;
        Host.Add<Backdrop>(go, fields);
        Host.Step();
        return renderer;
    }

    private static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, $"expected {expected}, got {actual}");

    [Fact]
    public void TiledBackdropCoversTheViewWithScrolledUvs()
    {
        var renderer = Build(SpriteDrawMode.Tiled);
        var backdrop = renderer.GetComponent<Backdrop>();
        // world1_floor: offset 3, fading top, opaque 8 above the bottom and 8 below the top.
        Near(new Vector3(0, -130, 0), renderer.transform.position);
        // Scale times the 64x32 sprite makes the backdrop 1002 by 344 units. Centred at y -130, it
        // spans -302 to 42, past the view's sides at ±500 and past its bottom at -300.
        Near(new Vector3(1002f / 64, 344f / 32, 0), renderer.transform.localScale);
        Assert.Equal(78f, backdrop.OpaqueBelow, 3);
        Assert.Equal(80f, backdrop.OpaqueAbove, 3);
        var uvs = renderer.sprite.GetVertexAttribute(VertexAttribute.TexCoord0);
        // The u range, -7.328125 to 8.328125, is 15.65625 = 1002/64 tiles. The v range, -9.75 to
        // 1, is 10.75 = 344/32. So the texture repeats once per sprite size across the scaled
        // quad.
        var expected = new[] { new Vector2(-7.328125f, 1), new Vector2(8.328125f, 1), new Vector2(-7.328125f, -9.75f), new Vector2(8.328125f, -9.75f) };
        for (int i = 0; i < 4; i++)
        {
            Near(expected[i], uvs[i]);
        }
        Near(new Vector2(0, -1f / 64), renderer.sprite.GetVertexAttribute(VertexAttribute.TexCoord1)[0]);
    }

    [Fact]
    public void SimpleBackdropIsOnlyPositioned()
    {
        var renderer = Build(SpriteDrawMode.Simple);
        Near(new Vector3(0, 27, 0), renderer.transform.position);
        Assert.Equal(Vector3.one, renderer.transform.localScale);
        Assert.Null(renderer.sprite.GetVertexAttribute(VertexAttribute.TexCoord0));
    }

    [Fact]
    public void PulsingAlphaSwingsBetweenItsMinimumAndMaximum()
    {
        var renderer = Build(SpriteDrawMode.Simple, new { _pulseDuration = 1f, _pulseMin = 0.2f, _pulseMax = 1f });
        // low starts at 1 and high at 0, so the first sample replaces both.
        float low = 1, high = 0;
        for (int i = 0; i < 60; i++)
        {
            Host.Step();
            low = Mathf.Min(low, renderer.color.a);
            high = Mathf.Max(high, renderer.color.a);
        }
        Assert.Equal(0.2f, low, 2);
        Assert.Equal(1f, high, 2);
    }
}
