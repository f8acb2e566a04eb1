/*
 * Checks the library's timing and utility components against the UnityStandIn host. Each test
 * calls Host.Reset first, so no state carries over from another test. It then drives frames with
 * Host.Step or Host.Run, which advance about 1/60 s each, and checks what the components report
 * afterwards. The components covered are the audio clock, the update tracker, singletons, start-up
 * initialization, the animator manager, GIF capture and platform filtering.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TorvaLix;
using UnityEngine;
using UnityStandIn;
using Xunit;

public class LibraryTests
{
    [Fact]
    public void AudioClockNeverGoesBackUntilReset()
    {
        Host.Reset();
        AudioDspTimeKeeper.Init();
        double last = 0;
        for (int i = 0; i < 300; i++)
        {
            Host.Step();
            double now = AudioDspTimeKeeper.CurrentAudioTime();
            // From the first frame the fitted clock moves on with real time, neither stalling nor jumping.
            Assert.InRange(now - last, i == 0 ? 0 : 0.9 / 60, i == 0 ? double.MaxValue : 1.1 / 60);
            // Besides moving smoothly, the fitted time must stay within 0.05 s of the raw
            // AudioSettings.dspTime on every frame.
            Assert.True(System.Math.Abs(now - AudioSettings.dspTime) < 0.05);
            last = now;
        }
        // Converts 12.5 s of real time to audio time and back, and the result must match to three
        // decimals, so the two conversions are inverses.
        Assert.Equal(12.5f, AudioDspTimeKeeper.RealtimeAtAudioTime((float)AudioDspTimeKeeper.AudioTimeAtRealtime(12.5)), 3);
        AudioDspTimeKeeper.ResetRegression();
        // Once the regression is reset, the clock must give back raw dspTime exactly.
        Assert.Equal(AudioSettings.dspTime, AudioDspTimeKeeper.CurrentAudioTime());
    }

    /// <summary>
    /// Records each Unity callback together with the phase UpdateTracker reports during it, and
    /// also records the unscaled time of every FixedUpdate.
    /// </summary>
    private class Probe : MonoBehaviour
    {
        public readonly List<(string, UpdateTracker.UpdateType)> Seen = new List<(string, UpdateTracker.UpdateType)>();
        public readonly List<float> FixedTimes = new List<float>();
        protected virtual void Update() => Seen.Add(("Update", UpdateTracker.CurrentType()));
        protected virtual void LateUpdate() => Seen.Add(("LateUpdate", UpdateTracker.CurrentType()));
        protected virtual void FixedUpdate()
        {
            Seen.Add(("FixedUpdate", UpdateTracker.CurrentType()));
            FixedTimes.Add(Time.unscaledTime);
        }
    }

    [Fact]
    public void UpdateTrackerReportsThePhaseAndTheLastFixedStep()
    {
        Host.Reset();
        UpdateTracker.CurrentType();
        var probe = new GameObject("Probe").AddComponent<Probe>();
        Host.Run(10);
        // The enum's ToString must equal the callback name, e.g. ("FixedUpdate", FixedUpdate), so
        // the tracker never reports the wrong phase.
        Assert.All(probe.Seen, s => Assert.Equal(s.Item1, s.Item2.ToString()));
        // Index [^2] is the second-to-last recorded fixed step, and the tracker's last fixed time
        // must equal it.
        Assert.Equal(probe.FixedTimes[^2], UpdateTracker.LastFixedUpdateTime());
    }

    [Fact]
    public void SingletonIsOnePerTypeAndGoneOnceDestroyed()
    {
        Host.Reset();
        var first = SingletonBehavior<Probe>.Get();
        Assert.Same(first, SingletonBehavior<Probe>.Get());
        // Different type arguments give singletons on different game objects.
        Assert.NotSame(first.gameObject, SingletonBehavior<UpdateTracker>.Get().gameObject);
        Host.Reset();
        // The Probe singleton survives Host.Reset. Only destroying its object and then stepping a
        // frame makes Exists return false.
        Assert.True(SingletonBehavior<Probe>.Exists());
        Object.Destroy(first.gameObject);
        Host.Step();
        Assert.False(SingletonBehavior<Probe>.Exists());
    }

    [Fact]
    public void InitializationRunsOnceAtStart()
    {
        Host.Reset();
        // Boots with the assembly that holds GlobalAutoLoad and then calls Init again. Each object
        // must still exist exactly once afterwards.
        Host.Boot(typeof(GlobalAutoLoad).Assembly, null);
        Initialization.Init();
        Assert.Single(Host.AllGameObjects(), g => g.name == "~LeanTween");
        Assert.Single(Host.AllGameObjects(), g => g.name == "[Singleton] TorvaLix.ScreenFlash");
        Assert.Single(Host.AllGameObjects(), g => g.name == "[Singleton] TorvaLix.AudioDspTimeKeeper");
    }

    [Fact]
    public void AnimatorManagerPlaysWithEachTransition()
    {
        Host.Reset();
        var go = new GameObject("Animated");
        // The object stays inactive while its states and the manager's _initialState are set up,
        // so the manager starts with them in place.
        go.SetActive(false);
        var animator = go.AddComponent<Animator>();
        animator.AddState("idle", 1, true);
        animator.AddState("run", 1, true);
        animator.AddState("attack", 0.5f);
        var manager = Host.Add<AnimatorManager>(go, new { _initialState = "idle" });
        go.SetActive(true);
        // 18 frames at 1/60 s are 0.3 s of the one-second idle loop, which gives progress of about
        // 0.3.
        Host.Run(18);
        Assert.Equal("idle", manager.State);
        Assert.InRange(manager.Progress(), 0.25f, 0.35f);

        // Playing the current state again leaves progress alone, and KeepProgress carries 0.3 over
        // into run. Reset with 0.5f starts run at exactly half.
        manager.Play("idle");
        Assert.InRange(manager.Progress(), 0.25f, 0.35f);
        manager.Play("run", AnimatorManager.Transition.KeepProgress);
        Assert.InRange(manager.Progress(), 0.25f, 0.35f);
        manager.Play("run", AnimatorManager.Transition.Reset, null, 0.5f);
        Assert.Equal(0.5f, manager.Progress());

        // Attack lasts 0.5 s, or 30 frames, so after 40 frames the manager has gone back to run.
        manager.PlayAndResume("attack", AnimatorManager.Transition.Reset);
        Assert.Equal("attack", manager.State);
        Host.Run(40);
        Assert.Equal("run", manager.State);
        Assert.True(manager.HasState("attack"));
        Assert.False(manager.HasState("fly"));
    }

    [Fact]
    public void GifCaptureWritesNumberedScreenshotsWithoutOverwriting()
    {
        Host.Reset();
        // Capture writes to a relative GifCapture folder, so the test works from a temporary
        // current directory and the finally block restores the old one.
        string dir = Directory.CreateTempSubdirectory().FullName;
        string old = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(dir);
        try
        {
            Directory.CreateDirectory("GifCapture");
            File.WriteAllText("GifCapture/screenshot_0000.png", "kept");
            GifCapture.StartRecording();
            Host.Run(3);
            GifCapture.StopRecording();
            Host.Run(3);
            GifCapture.TakeScreenshot(2);
            var files = Directory.GetFiles("GifCapture").Select(Path.GetFileName).OrderBy(f => f).ToArray();
            // The five files are the pre-written file plus four new ones, numbered on from it up
            // to 0004, and the old file is never overwritten.
            Assert.Equal(5, files.Length);
            Assert.Equal("screenshot_0004.png", files[^1]);
            Assert.Equal("kept", File.ReadAllText("GifCapture/screenshot_0000.png"));
            var png = File.ReadAllBytes("GifCapture/screenshot_0004.png");
            // A PNG stores its width as a big-endian 32-bit value at bytes 16 to 19. That position
            // comes after the 8-byte signature and the IHDR length and type fields. Scale 2
            // doubles the screen width.
            Assert.Equal(Screen.width * 2, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
        }
        finally
        {
            Directory.SetCurrentDirectory(old);
        }
    }

    [Fact]
    public void PlatformDependentKeepsOnlyItsTargets()
    {
        Host.Reset();
        // Targets are flags, so a set that contains the host's platform passes. An override
        // replaces the platform until it is cleared with null.
        Assert.True(PlatformUtils.CheckBuildTarget(BuildTarget.Linux | BuildTarget.Osx));
        Assert.False(PlatformUtils.CheckBuildTarget(BuildTarget.WebGL));
        PlatformUtils.SetOverride(BuildTarget.WebGL);
        Assert.True(PlatformUtils.CheckBuildTarget(BuildTarget.WebGL));
        PlatformUtils.SetOverride(null);

        var hidden = new GameObject("Hidden");
        Host.Add<PlatformDependent>(hidden, new { activeTargets = BuildTarget.WebGL });
        var kept = new GameObject("Kept");
        Host.Add<PlatformDependent>(kept, new { activeTargets = BuildTarget.Linux });
        var destroyed = new GameObject("Destroyed");
        // The object is inactive when the components are added, so that the destroy flag is in
        // place before PlatformDependent runs on activation.
        destroyed.SetActive(false);
        Host.Add<PlatformDependent>(destroyed, new { activeTargets = BuildTarget.Switch, destroy = true });
        var follower = destroyed.AddComponent<Probe>();
        destroyed.SetActive(true);
        Assert.False(hidden.activeSelf);
        Assert.True(kept.activeSelf);
        // Unity's overloaded == treats a destroyed object as null. The Probe on that object never
        // receives a callback.
        Assert.True(destroyed == null);
        Assert.Empty(follower.Seen);
    }
}
