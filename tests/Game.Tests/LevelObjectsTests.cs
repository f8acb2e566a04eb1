/*
 * Plays tiny levels in the custom level scene and checks what the player, enemies, sounds,
 * settings and save data do when inputs land on chosen beats, with a few checks in the editor
 * scene. Play writes the level to an .rql file in a temporary persistent-data folder, points
 * CustomLevelController.PathToLoad at it and boots until the music is initialized. PressAt and
 * RunToBeat then steer by MusicController.CurrentBeat, and results are read from the Host's log of
 * one-shot sounds, the score, the input markers and the scene's renderers and particles. Practice
 * mode, save data and settings are static, so each test sets them or puts them back.
 */
using System;
using System.IO;
using System.Linq;
using Google.Protobuf;
using Rhythmquest;
using TorvaLix;
using UnityEngine;
using UnityStandIn;
using Xunit;

/// <summary>
/// The example's custom level scene playing a level of the test's, at 120 BPM (two beats a second).
/// </summary>
public class LevelObjectsTests : IDisposable
{
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "level-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Set when the menu scene loads, so a test can tell that the level went back to the menu.
    /// </summary>
    private bool _menuLoaded;

    public LevelObjectsTests()
    {
        Directory.CreateDirectory(_dir);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", _dir);
        // Static, so they are reset before every test.
        GameController.PracticeMode = false;
        SaveData.Current = new SaveData();
        Host.Reset();
        Host.RegisterScene("menu", () => _menuLoaded = true);
        Host.RegisterScene("customlevel", LevelScene.Build);
    }

    public void Dispose()
    {
        // Waits for pending save writes to finish before the folder is deleted.
        GlobalAutoLoad.SaveAsync().Wait();
        Host.Reset();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
        Directory.Delete(_dir, true);
    }

    /// <summary>Plays a level of these events (type and beat pairs) and checkpoints, with a scene part of the test's.</summary>
    private void Play(float[] checkpoints, Action extra, params (Rhythmquest.EventType, float)[] events)
    {
        var chart = new DifficultyChart();
        chart.Events.AddRange(events.Select(e => new EventDataProto { Type = e.Item1, Beat = e.Item2 }));
        chart.Checkpoints.AddRange(checkpoints.Select(b => new CheckpointDataProto { Beat = b }));
        var state = new EditorStateProto { NormalChart = chart, LevelData = new Rhythmquest.LevelMetadata { LevelName = "Run" }, Music = new Rhythmquest.MusicData { Filename = "none.ogg", Bpm = 120 } };
        // The level file goes where PathToLoad points, with hash abc; coins are later banked as
        // Run-abc, from the level name and this hash.
        CustomLevelController.PathToLoad = Path.Combine(_dir, "run.rql");
        File.WriteAllBytes(CustomLevelController.PathToLoad, new CustomLevelProto { EditorState = state, Hash = "abc" }.ToByteArray());
        // Registered again so that the test's extra setup runs right after the level scene is
        // built.
        Host.RegisterScene("customlevel", () => { LevelScene.Build(); extra?.Invoke(); });
        Host.Boot(typeof(GlobalAutoLoad).Assembly, "customlevel");
        // Waits for the music to be initialized, then one more frame before any press.
        Assert.True(Host.RunUntil(() => MusicController.Initialized));
        Host.Step();
    }

    private void Play(params (Rhythmquest.EventType, float)[] events) => Play(new float[0], null, events);

    /// <summary>Opens a level of these events in the example's editor scene.</summary>
    private static void Edit(params (Rhythmquest.EventType, float)[] events)
    {
        Host.RegisterScene("editor", EditorScene.Build);
        Host.Boot(typeof(GlobalAutoLoad).Assembly, "editor");
        var chart = new DifficultyChart();
        chart.Events.AddRange(events.Select(e => new EventDataProto { Type = e.Item1, Beat = e.Item2 }));
        var state = new EditorStateProto { NormalChart = chart, Music = new Rhythmquest.MusicData { Bpm = 120 } };
        EditorSceneController.StateHistory.InitWithState(EditorState.FromProto(state, true), null);
        Host.Run(2);
    }

    /// <summary>
    /// Stops 0.02 beats, 10 ms at 120 BPM, short of the beat, within 2000 frames; whether it got
    /// there is not checked.
    /// </summary>
    private static void RunToBeat(float beat) => Host.RunUntil(() => MusicController.CurrentBeat() >= beat - 0.02f, 2000);

    /// <summary>Presses the action so that the press lands on the beat.</summary>
    private static void PressAt(string action, float beat)
    {
        // At 120 BPM, 1/30 of a beat is 1/60 s; starting the press that far ahead is what lands it
        // on the beat.
        RunToBeat(beat - 1 / 30f);
        Host.SetInput(action, 1);
        Host.Step();
        Host.SetInput(action, 0);
        // The release frame makes the next call a fresh press.
        Host.Step();
    }

    /// <summary>
    /// Counts one-shot plays of a sound in the Host's log.
    /// </summary>
    private static int Sounds(string sound) => Host.Log.Count(l => l.Contains($"'{sound}' once"));

    /// <summary>
    /// The enemy itself is the MultiHitEnemy with Beats set; Single fails unless there is exactly
    /// one.
    /// </summary>
    private static MultiHitEnemy Enemy => Host.FindAll<MultiHitEnemy>().Single(e => e.Beats != null);

    private static SpriteRenderer Part(Component owner, string name) => owner.GetComponentsInChildren<SpriteRenderer>(true).First(r => r.name == name);

    /// <summary>
    /// An enemy at beat 4 with helpers at 5 and 5.5, three hits in all.
    /// </summary>
    private static (Rhythmquest.EventType, float)[] MultiHit => new[] { (Rhythmquest.EventType.MultiHitEnemy, 4f), (Rhythmquest.EventType.MultiHitEnemyHelper, 5f), (Rhythmquest.EventType.MultiHitEnemyHelper, 5.5f) };

    [Fact]
    public void AJumpOnTheTriggersBeatJumpsScoresAndMarksItOnce()
    {
        Play((Rhythmquest.EventType.NormalJump, 4));
        // 0.3 beats early is outside the window and scores nothing.
        PressAt("jump", 3.7f);
        Assert.Equal(0, GameController.Score);

        // 0.1 beats early scores, plays the jump sound once and marks beat 4 as a jump.
        PressAt("jump", 3.9f);
        Assert.Equal(1, GameController.Score);
        Assert.Equal(1, Sounds("Sfx/jump"));
        Assert.Equal(InputHelperDisplay.InputType.Jump, InputHelperDisplay.Markers[4]);
        Assert.True(Host.FindAll<SpriteRenderer>().Single(r => r.name == "JumpEffect").enabled);
        // The arc starts from the trigger's beat: at its top half a beat later, 50 units up.
        RunToBeat(4.5f);
        Assert.Equal(50, Player.Instance.transform.position.y, 0);

        // A second press after the trigger has been used scores nothing.
        PressAt("jump", 4.05f);
        Assert.Equal(1, GameController.Score);
        // Warping back re-arms the trigger, and a press on the beat with sound scheduling on
        // scores again.
        GameController.WarpToCheckpoint(0);
        GameSettings.ById[GameSettings.Id.SoundScheduling].Set(1);
        PressAt("jump", 4);
        // Put back at once, since settings outlive the test.
        GameSettings.ById[GameSettings.Id.SoundScheduling].Set(0);
        Assert.Equal(2, GameController.Score);
        // With sound scheduling the jump sound played on its beat from the schedule, not from the press.
        Assert.Equal(2, Sounds("Sfx/jump"));
        Assert.Equal(1, Sounds("Sfx/cue_jump"));
    }

    [Fact]
    public void HelperDotsFollowTheJumpArcInTheEditorWiderInWaterNarrowerInSpeedSections()
    {
        Edit((Rhythmquest.EventType.NormalJump, 2), (Rhythmquest.EventType.WaterStart, 7), (Rhythmquest.EventType.NormalJumpUp, 8), (Rhythmquest.EventType.WaterEnd, 9),
            (Rhythmquest.EventType.SpeedStart, 11), (Rhythmquest.EventType.JumpTutorial, 12));
        // Only triggers that have editor data, in beat order: the plain jump, the up jump in
        // water, the tutorial jump in the speed section.
        var triggers = Host.FindAll<JumpActionEffectTrigger>().Where(t => t.EditorData != null).OrderBy(t => t.Callback.InteractionBeat()).ToArray();
        // Turns each helper dot's x back into a beat.
        float[] Beats(JumpActionEffectTrigger t) => t.HelperRenderers.Select(d => LevelController.Stats.XToBeat(d.transform.position.x, false)).ToArray();
        // The dots step 0.1 beats on a plain jump, 0.2 in water and about 0.0667 in a speed
        // section.
        Assert.Equal(new[] { 2, 2.1f, 2.2f }, Beats(triggers[0]).Take(3), new Tolerance());
        Assert.Equal(new[] { 8, 8.2f, 8.4f }, Beats(triggers[1]).Take(3), new Tolerance());
        Assert.Equal(new[] { 12, 12.0667f }, Beats(triggers[2]).Take(2), new Tolerance());
        // Dots sit 15 above the arc; the up jump leaves 10 units a beat faster.
        Assert.Equal(LevelController.Stats.GetJumpYWithProps(2, 0, 0.5f) + 15, triggers[0].HelperRenderers[5].transform.position.y, 2);
        Assert.Equal(LevelController.Stats.GetJumpYWithProps(8, 10, 0.5f) + 15, triggers[1].HelperRenderers[5].transform.position.y, 2);
        Assert.True(triggers[0].HelperRenderers[0].gameObject.activeInHierarchy);
        // The tutorial trigger records no jump presses.
        Assert.Equal(0, triggers[2].JumpPresses);

        // Leaving edit mode hides the dots.
        EditorSceneController.SetEditMode(false);
        Assert.False(triggers[0].HelperRenderers[0].gameObject.activeInHierarchy);
    }

    private class Tolerance : System.Collections.Generic.IEqualityComparer<float>
    {
        /// <summary>
        /// Floats within 0.01 of each other count as equal.
        /// </summary>
        public bool Equals(float a, float b) => Math.Abs(a - b) < 0.01f;
        /// <summary>
        /// A constant hash keeps values equal within the tolerance from landing in different
        /// buckets.
        /// </summary>
        public int GetHashCode(float f) => 0;
    }

    [Fact]
    public void AMultiHitEnemyTakesThreeHitsTravellingBetweenThemAndPaysItsCoinOnce()
    {
        Play(MultiHit);
        var enemy = Enemy;
        var block = new MaterialPropertyBlock();
        // Attack is held from just before beat 4 while eight frames record the sprite's _Invert
        // value.
        RunToBeat(4 - 1 / 30f);
        Host.SetInput("attack", 1);
        var inverts = Enumerable.Range(0, 8).Select(_ =>
        {
            Host.Step();
            Part(enemy, "Sprite").GetPropertyBlock(block);
            return block.GetFloat("_Invert");
        }).ToList();
        Host.SetInput("attack", 0);
        // The first hit inverts the sprite on alternate frames for five frames; holding the button
        // lands only that one hit.
        Assert.Equal(new float[] { 1, 0, 1, 0, 1, 0, 0, 0 }, inverts);
        Assert.Equal(1, Sounds("Sfx/multi_hit_1"));
        Assert.Equal(InputHelperDisplay.InputType.Attack, InputHelperDisplay.Markers[4]);
        // Ten frames later the sprite is expected at the next hit's x plus 33, with five trail
        // particles.
        Host.Run(10);
        // It travels the beat's 128 units to the next hit, a trail particle every 25.
        Assert.Equal(LevelController.Stats.BeatToX(5) + 33, Part(enemy, "Sprite").transform.position.x, 0);
        Assert.Equal(5, Host.FindAll<ParticleSystem>().Single(p => p.name == "Trail1").particleCount);

        PressAt("attack", 5);
        PressAt("attack", 5.5f);
        // Three hits give three points; the enemy is gone, and its coin sound plays once.
        Assert.Equal(3, GameController.Score);
        Assert.Equal(1, Sounds("Sfx/multi_hit_3"));
        Assert.False(enemy.gameObject.activeSelf);
        Assert.Equal(0.3f, Host.FindAll<ParticleSystem>().Single(p => p.name == "Burst" && p.transform.parent.name == "DeathEffect(Clone)").textureSheetAnimation.startFrame);
        Assert.Equal(1, Sounds("Sfx/coin"));

        // Without resetCoins the coin stays paid.
        enemy.Respawn(true);
        // Beating the enemy again after Respawn plays no second coin.
        PressAt("attack", 4);
        Host.Run(40);
        PressAt("attack", 5);
        PressAt("attack", 5.5f);
        Assert.Equal(1, Sounds("Sfx/coin"));
    }

    [Fact]
    public void PracticeModeNeverPaysAndRespawnsResumeAfterTheCheckpoint()
    {
        GameController.PracticeMode = true;
        // Checkpoints at 0, 4.5 and 5.2 fall after the enemy's first and then its second hit.
        Play(new[] { 0, 4.5f, 5.2f }, null, MultiHit);
        // From checkpoint 1 the hit at 4 has passed, so the press at 5 plays the second hit's
        // sound and not the first's.
        GameController.WarpToCheckpoint(1);
        PressAt("attack", 5);
        Assert.Equal(0, Sounds("Sfx/multi_hit_1"));
        Assert.Equal(1, Sounds("Sfx/multi_hit_2"));

        // From checkpoint 2 the enemy waits at the x of its last hit, beat 5.5.
        GameController.WarpToCheckpoint(2);
        Assert.Equal(LevelController.Stats.BeatToX(5.5f), Enemy.transform.position.x, 0);
        PressAt("attack", 5.5f);
        Assert.False(Enemy.gameObject.activeSelf);
        // Beaten in practice, with no coin sound.
        Assert.Equal(0, Sounds("Sfx/coin"));
    }

    [Fact]
    public void MultiHitLooksFollowTheSettingsAndItsGhostHelpersFadeInWithIt()
    {
        Play(MultiHit);
        var enemy = Enemy;
        Host.Run(5);
        // With the default settings the sprite and helpers use these frames, and the sprite's last
        // child renderer is shown.
        Assert.Equal("multihit_2", Part(enemy, "Sprite").sprite.name);
        Assert.Equal("multihit_7", Part(enemy, "Helper2").sprite.name);
        Assert.True(Part(enemy, "Helper1").enabled);
        Assert.True(Part(enemy, "Sprite").GetComponentsInChildren<SpriteRenderer>().Last().enabled);

        // Turning the three settings off switches the sprite's frame and hides that child renderer
        // and the helpers.
        GameSettings.ById[GameSettings.Id.BeatColorEnemies].Set(0);
        GameSettings.ById[GameSettings.Id.OffbeatDiamonds].Set(0);
        GameSettings.ById[GameSettings.Id.GhostHelpers].Set(0);
        Host.Run(2);
        Assert.Equal("multihit_0", Part(enemy, "Sprite").sprite.name);
        Assert.False(Part(enemy, "Sprite").GetComponentsInChildren<SpriteRenderer>().Last().enabled);
        Assert.False(Part(enemy, "Helper1").enabled);
        // Put back, as settings outlive the test.
        GameSettings.ById[GameSettings.Id.BeatColorEnemies].Set(1);
        GameSettings.ById[GameSettings.Id.OffbeatDiamonds].Set((int)BeatColors.FlowPluse.Show.All);
        GameSettings.ById[GameSettings.Id.GhostHelpers].Set(1);

        PressAt("attack", 4);
        PressAt("attack", 5);
        PressAt("attack", 5.5f);
        // After the enemy is beaten, killing the player starts a respawn; a quarter second in, the
        // enemy and its helper fade in together at about half alpha.
        GameController.KillPlayer(false);
        Host.RunSeconds(0.25f);
        Assert.InRange(Part(enemy, "Sprite").color.a, 0.4f, 0.6f);
        Assert.Equal(Part(enemy, "Sprite").color.a, Part(enemy, "Helper1").color.a);
        Assert.True(MusicController.Respawning);
    }

    [Fact]
    public void AMovingEnemyClosesInAtHalfTheMusicsRateWhileOnScreen()
    {
        Play((Rhythmquest.EventType.MovingEnemy, 6), (Rhythmquest.EventType.MovingEnemy, 40));
        // The level's two moving enemies, in beat order.
        var enemies = Host.FindAll<MovingEnemy>().Where(e => e.transform.parent.name == "Level").OrderBy(e => e.Beat).ToArray();
        RunToBeat(4);
        // Two beats early it is drawn a beat past its own.
        Assert.Equal(LevelController.Stats.BeatToX(7), Part(enemies[0], "Sprite").transform.position.x, 1);
        // The enemy at beat 40 is not on screen yet, so its sprite sits on the enemy's own x.
        Assert.Equal(enemies[1].transform.position.x, Part(enemies[1], "Sprite").transform.position.x);
    }

    [Fact]
    public void CrossingTheLevelEndEndsTheLevelAndBanksTheCoins()
    {
        // The end is at beat 7, after the enemy's last hit at 5.5.
        Play(MultiHit.Append((Rhythmquest.EventType.LevelEnd, 7)).ToArray());
        var confetti = Host.FindAll<ParticleSystem>().Single(p => p.name == "Confetti" && p.transform.parent.name == "LevelEnd(Clone)");
        PressAt("attack", 4);
        PressAt("attack", 5);
        PressAt("attack", 5.5f);
        RunToBeat(7.1f);
        // Crossing the end bursts 50 confetti particles and starts a screen flash before the menu
        // loads.
        Assert.Equal(50, confetti.particleCount);
        Assert.True(Host.FindAll<ScreenFlash>().Single().CurrentColor.a > 0);
        Assert.True(Host.RunUntil(() => _menuLoaded));
        // Coins are banked under the level name and hash, and Run-abc holds the one coin.
        Assert.Equal(1, SaveData.Current.NormalScores.CustomLevelCoins["Run-abc"]);
    }

    [Fact]
    public void InPracticeTheLevelEndRestarts()
    {
        GameController.PracticeMode = true;
        // With the section lock on, reaching the end in practice starts a respawn.
        GameSettings.ById[GameSettings.Id.SectionLock].Set(1);
        Play(new[] { 0, 3f }, null, (Rhythmquest.EventType.LevelEnd, 5));
        RunToBeat(4.9f);
        Assert.True(Host.RunUntil(() => MusicController.Respawning, 10));
        GameSettings.ById[GameSettings.Id.SectionLock].Set(0);
        Assert.True(Host.RunUntil(() => MusicController.IsPlaying));
        // Play resumes at about beat 1.
        Assert.Equal(1, MusicController.CurrentBeat(), 0);

        // With the lock off, reaching the end goes back below beat 1 with no respawn and no menu.
        RunToBeat(4.9f);
        Assert.True(Host.RunUntil(() => MusicController.CurrentBeat() < 1, 10));
        Assert.False(MusicController.Respawning);
        Assert.False(_menuLoaded);
    }

    [Fact]
    public void InTheEditorTheLevelEndStopsThePlayingMusicAtItsBeat()
    {
        Edit((Rhythmquest.EventType.LevelEnd, 3));
        // Plays the edited music from beat 2; the end at beat 3 has to stop it within 120 frames,
        // between beats 3 and 3.1, without loading the menu.
        MusicController.Load(EditorSceneController.State.Music);
        MusicController.PlayFrom(2);
        Assert.True(Host.RunUntil(() => !MusicController.IsPlaying, 120));
        Assert.InRange(MusicController.CurrentBeat(), 3, 3.1f);
        Assert.False(_menuLoaded);
    }
}
