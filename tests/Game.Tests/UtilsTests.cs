/*
 * Exercises the game's helper library with xUnit: sign-safe modulo, rich-text padding and
 * colouring, time formatting, URI building, image-to-texture conversion, prefab instantiation,
 * four-way direction maths, browser tab opening and the site-lock URL check. Tests that touch the
 * scene, the log or the page URL call Host.Reset first, so nothing from an earlier test carries
 * over. The platform override is set and cleared inside its own test.
 */
using System;
using TorvaLix;
using UnityEngine;
using UnityStandIn;
using Xunit;

public class UtilsTests
{
    [Fact]
    public void ModPositiveIsInZeroToModForEveryForm()
    {
        // The divisor's sign makes no difference: -7 with 3 and -7 with -3 both give 2, so the
        // result is never negative.
        Assert.Equal(2f, Utils.ModPositive(-7f, 3f));
        Assert.Equal(2f, Utils.ModPositive(-7f, -3f));
        Assert.Equal(1.5, Utils.ModPositive(7.5, 3.0));
        Assert.Equal(2, Utils.ModPositiveInt(-7, -3));
        Assert.Equal(1, Utils.ModPositiveInt(7, 3));
        // A zero modulus gives NaN for floats but throws for ints, as plain float and integer
        // division do.
        Assert.True(float.IsNaN(Utils.ModPositive(1f, 0f)));
        Assert.Throws<DivideByZeroException>(() => Utils.ModPositiveInt(1, 0));
    }

    [Fact]
    public void RichTextAndTimeFormats()
    {
        // Padding is zeros in a fully transparent colour (alpha 00), so "42" padded to 5 gets
        // three invisible zeros in front and keeps its width; with the flag true they go after.
        Assert.Equal("<color=#FFFFFF00>000</color>42", Utils.PadRichTextNumber("42", 5));
        Assert.Equal("42<color=#FFFFFF00>0</color>", Utils.PadRichTextNumber("42", 3, true));
        // A number already longer than the width comes back unchanged, not cut.
        Assert.Equal("123456", Utils.PadRichTextNumber("123456", 5));
        // Each channel becomes two hex digits in RGBA order, so alpha 0.5 shows as 80.
        Assert.Equal("<color=#FF000080>hi</color>", "hi".ApplyRichTextColor(new Color(1, 0, 0, 0.5f)));
        // 3725 seconds is 62 minutes 5 seconds: minutes are not rolled into hours, and seconds are
        // padded to two digits.
        Assert.Equal("62:05", Utils.FormatTimeAsMS(3725));
        Assert.Equal("1:01.500", Utils.FormatTimeAsMSMs(61.5f));
        // 15 on a 0 to 10 range gives 1.5 because nothing is clamped; an empty range (3 to 3)
        // gives 0 instead of dividing by zero.
        Assert.Equal(1.5f, Utils.InverseLerpUnclamped(0, 10, 15));
        Assert.Equal(0f, Utils.InverseLerpUnclamped(3, 3, 15));
    }

    [Fact]
    public void GetUriPrefixesNetworkPathsOnly()
    {
        // Only paths starting with two slashes or two backslashes get a file scheme; the relative
        // path is not prefixed, so the Uri constructor rejects it.
        Assert.Equal("file://server/share/a.ogg", Utils.GetUri("//server/share/a.ogg").AbsoluteUri);
        Assert.True(Utils.GetUri("\\\\server\\share\\a.ogg").IsUnc);
        Assert.Equal("/tmp/a.ogg", Utils.GetUri("file:///tmp/a.ogg").LocalPath);
        Assert.Throws<UriFormatException>(() => Utils.GetUri("music/a.ogg"));
    }

    [Fact]
    public void ToTexture2DFlipsRowsAndScalesChannels()
    {
        // A 1x2 RGBA image: the first four bytes are the top row (opaque red), the last four the
        // bottom (blue, alpha 51). Texture y=0 is the bottom row, so red appears at y=1, and
        // 51/255 gives alpha 0.2.
        var image = new Steamworks.Data.Image { Width = 1, Height = 2, Data = new byte[] { 255, 0, 0, 255, 0, 0, 255, 51 } };
        var texture = image.ToTexture2D();
        Assert.Equal(new Color(1, 0, 0, 1), texture.GetPixel(0, 1));
        Assert.Equal(new Color(0, 0, 1, 0.2f), texture.GetPixel(0, 0));
    }

    /// <summary>
    /// Exists only to tag the prefab so InstantiatePrefab has a component to return.
    /// </summary>
    private class Marker : MonoBehaviour { }

    [Fact]
    public void InstantiatePrefabClonesIntoTheSceneAndRequiresTheComponent()
    {
        Host.Reset();
        var prefab = new GameObject("Coin");
        prefab.AddComponent<Marker>();
        // Registers the prefab under a resource path so the load inside InstantiatePrefab finds
        // it.
        Host.AddResource("Prefabs/Coin", prefab);
        var marker = Utils.InstantiatePrefab<Marker>("Prefabs/Coin");
        Assert.Equal("Coin(Clone)", marker.gameObject.name);
        Assert.Contains(marker.gameObject, Host.AllGameObjects());
        Assert.DoesNotContain(prefab, Host.AllGameObjects());
        // Asking for a component the prefab lacks throws rather than returning null.
        Assert.Throws<MissingComponentException>(() => Utils.InstantiatePrefab<Camera>("Prefabs/Coin"));
    }

    [Fact]
    public void OpenExplorerFolderOpensNothingOnOtherTargets()
    {
        // The test passes if nothing throws; the override is cleared afterwards so it does not
        // leak into other tests.
        PlatformUtils.SetOverride(BuildTarget.WebGL);
        Utils.OpenExplorerFolder(".");
        PlatformUtils.SetOverride(null);
    }

    [Theory]
    [InlineData(1, 1, Direction4.Right)]
    [InlineData(-1, 1, Direction4.Up)]
    [InlineData(-1, -1, Direction4.Left)]
    [InlineData(1, -1, Direction4.Down)]
    [InlineData(1, -0.01f, Direction4.Right)]
    public void Direction4SectorsAndTurns(float x, float y, Direction4 expected)
    {
        // Diagonals resolve as the data shows: (1,1) is Right, (-1,1) Up, (-1,-1) Left, (1,-1)
        // Down. A vector just below the x axis still counts as Right.
        var direction = Direction4Utils.FromVector2(new Vector2(x, y));
        Assert.Equal(expected, direction);
        // These identities must hold for every direction: two opposites or a clockwise then
        // counterclockwise turn return to the start, two clockwise turns equal the opposite, and
        // the opposite's scaled vector is the negation.
        Assert.Equal(direction, direction.Opposite().Opposite());
        Assert.Equal(direction.Opposite(), direction.Clockwise().Clockwise());
        Assert.Equal(direction, direction.Clockwise().CounterClockwise());
        Assert.Equal(-direction.ToVector2(2), direction.Opposite().ToVector2(2));
    }

    [Fact]
    public void Direction4TurnsClockwiseFromUpAndLogsUnknownValues()
    {
        Host.Reset();
        Assert.Equal(Direction4.Right, Direction4.Up.Clockwise());
        Assert.Equal(new Vector2(0, -3), Direction4.Down.ToVector2(3));
        // An undefined enum value gives the zero vector and writes an error line to the host log
        // instead of throwing.
        Assert.Equal(Vector2.zero, ((Direction4)9).ToVector2());
        Assert.Contains("Error: Unhandled enum value: 9", Host.Log);
    }

    [Fact]
    public void BrowserUtilsOpenTheUrlAndHaveNoReferrer()
    {
        Host.Reset();
        BrowserUtils.OpenNewTabFromMouse("https://a.example/");
        BrowserUtils.OpenNewTabFromKeyboard("https://b.example/");
        BrowserUtils.OpenNewTabFromKeyboardOrMouse("https://c.example/");
        // All three variants open the given URL, recorded on Application in call order.
        Assert.Equal(new[] { "https://a.example/", "https://b.example/", "https://c.example/" }, Application.OpenedUrls);
        Assert.Equal("", BrowserUtils.GetReferrerUrl());
    }

    [Theory]
    [InlineData("file:///home/player/game/index.html", false)]
    [InlineData("http://localhost:8080/index.html", false)]
    [InlineData("itch-cave://game/index.html", false)]
    [InlineData("https://evil-localhost:8080/", true)]
    [InlineData("https://studio-one.example/play", true)]
    [InlineData("", true)]
    public void SiteLockAllowsOnlyListedPages(string pageUrl, bool violation)
    {
        Host.Reset();
        // Local file pages, localhost and the custom app scheme are allowed; a host that only
        // contains "localhost", an unlisted site and an empty URL all count as violations.
        Application.absoluteURL = pageUrl;
        Assert.Equal(violation, SiteLockUrls.HasViolation());
    }
}
