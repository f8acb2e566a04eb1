/*
 * Checks small self-running components one at a time, each on a freshly reset Host, by stepping
 * frames and reading the colour, position, camera size or audio log they leave. The expected
 * values are computed from the same clock the component reads, Time.unscaledTime or
 * Time.timeSinceLevelLoad as the frames advance it.
 */
using TorvaLix;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

public class EffectsTests
{
    [Fact]
    public void BlinkingGraphicShowsForTheFirstHalfOfEachInterval()
    {
        Host.Reset();
        var image = new GameObject("Blink").AddComponent<Image>();
        image.gameObject.AddComponent<BlinkingGraphic>();
        bool seenOn = false, seenOff = false;
        // Sixty steps have to span both halves of a one-second cycle, so that both states are
        // seen.
        for (int i = 0; i < 60; i++)
        {
            Host.Step();
            // Shown while the fraction of the second is below 0.5: at 1.2 s it is shown, at 1.7 s
            // it is hidden.
            Assert.Equal(Time.unscaledTime % 1f < 0.5f, image.enabled);
            seenOn |= image.enabled;
            seenOff |= !image.enabled;
        }
        Assert.True(seenOn && seenOff);
    }

    [Fact]
    public void PulsingGraphicReachesTheSecondColourAtHalfAPeriod()
    {
        Host.Reset();
        var image = new GameObject("Pulse").AddComponent<Image>();
        // The anonymous object's members name the component's fields; here the period is 2
        // seconds.
        Host.Add<PulsingGraphic>(image.gameObject, new { _period = 2f });
        // Sixty frames are expected to land on half the period, where the colour is white at half
        // alpha.
        Host.Run(60);
        Assert.Equal(new Color(1, 1, 1, .5f), image.color);
    }

    [Fact]
    public void SineMoverAndShakerMoveAroundTheirRest()
    {
        Host.Reset();
        var mover = new GameObject("Mover");
        mover.transform.localPosition = new Vector3(1, 1, 0);
        Host.Add<SineMover>(mover, new { _amount = new Vector3(0, 2, 0), _period = 4f, _bidirectional = false });
        Host.Run(30);
        // Without _bidirectional the sine's -1..1 is mapped onto 0..1, so the offset stays between
        // 0 and the full 2; at 1 s into a 4 s period the sine is 1 and y is 1 + 2 = 3.
        float phase = Mathf.Sin(Time.timeSinceLevelLoad * 2 * Mathf.PI / 4f) * .5f + .5f;
        Assert.Equal(1 + 2 * phase, mover.transform.localPosition.y, 4);

        var shaken = new GameObject("Shaken");
        // Shake returns the component it added.
        var shaker = TransformShaker.Shake(2, 0.5f, shaken.transform);
        Host.Run(10);
        // Mid-shake the offset is non-zero and no larger than 2.
        Assert.InRange(shaken.transform.localPosition.magnitude, 0.0001f, 2f);
        Host.Run(30);
        // Forty frames later the transform is back at rest and the shaker is gone; == null is true
        // for a destroyed Unity object.
        Assert.Equal(Vector3.zero, shaken.transform.localPosition);
        Assert.True(shaker == null);
    }

    [Fact]
    public void TweenFaderPingPongsFromTheMaximumToTheMinimum()
    {
        Host.Reset();
        // LeanTween is initialised before any tween is started.
        LeanTween.init();
        var sprite = new GameObject("Faded").AddComponent<SpriteRenderer>();
        Host.Add<TweenFader>(sprite.gameObject, new { _minAlpha = 0.2f, _maxAlpha = 0.8f, _fadeDuration = 1f, _tweenType = LeanTweenType.linear });
        Host.Run(3);
        // The fade starts near the maximum 0.8, is near 0.2 after the 1-second duration, and is
        // near 0.8 again after another second.
        Assert.InRange(sprite.color.a, 0.75f, 0.8f);
        Host.RunSeconds(1);
        Assert.InRange(sprite.color.a, 0.2f, 0.25f);
        Host.RunSeconds(1);
        Assert.InRange(sprite.color.a, 0.75f, 0.8f);
    }

    [Fact]
    public void CameraFollowerAndLetterboxerTrackTheCamera()
    {
        Host.Reset();
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        var letterboxer = Host.Add<AutomaticLetterboxer>(camera);
        var hud = new GameObject("Hud");
        hud.transform.position = new Vector3(0, 0, 5);
        Host.Add<CameraFollower>(hud);
        camera.transform.position = new Vector3(3, 4, -10);
        Screen.width = 1600;
        Screen.height = 900;
        Host.Step();
        // The follower copies the camera's x and y but keeps its own z of 5.
        Assert.Equal(new Vector3(3, 4, 5), hud.transform.position);
        // orthographicSize is half the view height: at 1600×900 a size of 300 shows 600 high and
        // about 1067 wide, and at 800×600 a size of 375 shows 1000 wide and 750 high, with
        // UsingHeight turning true.
        Assert.Equal(300f, camera.GetComponent<Camera>().orthographicSize);
        Assert.False(letterboxer.UsingHeight());
        Screen.width = 800;
        Screen.height = 600;
        Host.Step();
        Assert.Equal(375f, camera.GetComponent<Camera>().orthographicSize);
        Assert.True(letterboxer.UsingHeight());
    }

    [Fact]
    public void MusicPlayerPlaysItsClipThroughTheAudioManagerAtStart()
    {
        Host.Reset();
        AudioManager.Init();
        Host.Add<MusicPlayer>(new GameObject("Music"), new { _clip = AudioClip.Create("theme", 10, 1, 10, false) });
        // Nothing plays before the first frame starts the player.
        Assert.DoesNotContain(Host.Log, l => l.Contains("'theme'"));
        Host.Step();
        // The clip plays, looping, on the AudioManager singleton's source.
        Assert.Contains("AudioSource '[Singleton] TorvaLix.AudioManager' plays 'theme' (looping)", Host.Log);
    }
}
