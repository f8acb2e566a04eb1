// The example's custom level scene: the run's objects, and the level objects' templates that the level generator copies.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using TorvaLix;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityStandIn;

/// <summary>
/// Builds the objects a level runs with. Report prints the run's state, printing each line only
/// when it differs from the last one printed for its key.
/// </summary>
public static class LevelScene
{
    /// <summary>
    /// Holds the last line printed per key; BuildLevel clears it, so a rebuilt scene reports
    /// everything again.
    /// </summary>
    private static readonly Dictionary<string, string> _shown = new Dictionary<string, string>();

    private static SpriteRenderer Sprite(string name, Transform parent)
    {
        var go = new GameObject(name);
        // Passing false keeps the child at its parent's local origin instead of its old world
        // spot.
        go.transform.SetParent(parent, false);
        var renderer = Host.Add<SpriteRenderer>(go);
        renderer.sprite = Placeholder(name);
        return renderer;
    }

    private static Sprite Placeholder(string name)
    {
        // A blank 16 by 16 texture at one pixel per unit, with the pivot in the middle; Report
        // shows a sprite by the name set here.
        var sprite = UnityEngine.Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f), 1);
        sprite.name = name;
        return sprite;
    }

    private static ParticleSystem Particles(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return Host.Add<ParticleSystem>(go);
    }

    public static void Build()
    {
        // CustomLevelController is added to the object named Level, which BuildLevel must have
        // made first.
        BuildLevel();
        Host.Add<CustomLevelController>(GameObject.Find("Level"));
    }

    /// <summary>What a level is played with, the camera first; the level comes from the custom level controller or the editor.</summary>
    public static GameObject BuildLevel()
    {
        _shown.Clear();
        // The MainCamera tag is what Camera.main finds, and EditorScene.Report relies on that.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        // At z -10 the camera sits in front of objects at z 0.
        camera.transform.position = new Vector3(0, 0, -10);
        Host.Add<Camera>(camera);
        Host.Add<PixelPerfectCamera>(camera);
        Host.Add<CameraController>(camera);
        var music = new GameObject("Music");
        Host.Add<AudioSource>(music);
        Host.Add<MusicController>(music);

        var hud = new GameObject("Hud");
        // Report reads the coin count as the last space-separated word of this Coins text.
        Host.Add<CoinUi>(hud, new { _text = Host.Add<TextMeshProUGUI>(new GameObject("Coins")) });
        // The input helper strip runs along the bottom of the view.
        var helperStrip = new GameObject("InputHelperBackground");
        // As a child of the camera the strip moves with it, and its local z of 10 puts it at world
        // z 0.
        helperStrip.transform.SetParent(camera.transform, false);
        helperStrip.transform.localPosition = new Vector3(0, -400, 10);
        Host.Add<InputHelperDisplay>(hud, new { _background = helperStrip.transform });
        Host.Add<ActionEffectController>(hud, new { _jumpEffect = Sprite("JumpEffect", hud.transform), _attackEffect = Sprite("AttackEffect", hud.transform) });
        var particles = new GameObject("MultiHitParticles");
        Host.Add<MultiHitEnemyParticles>(particles, new
        {
            _starParticles = Particles("Stars", particles.transform),
            _enemyParticles = Enumerable.Range(0, 11).Select(i => Particles("Trail" + i, particles.transform)).ToArray(),
        });

        // Templates are kept under an inactive object, so only their copies run.
        var templates = new GameObject("Templates");
        templates.SetActive(false);
        var prefabs = new[] { JumpTrigger(templates.transform), MultiHitEnemy(templates.transform), MovingEnemy(templates.transform), LevelEnd(templates.transform) };
        // Spawned copies are recognised by having a parent named Level, and Build finds this
        // object by that same name.
        var level = new GameObject("Level");
        Host.Add<LevelGeneratorPoolManager>(level, new { _prefabs = prefabs });
        Host.Add<LevelController>(level);
        Host.Add<GameController>(level);
        Host.Add<Player>(new GameObject("Player"), new { _jumpAction = new InputAction("jump"), _attackAction = new InputAction("attack") });
        return camera;
    }

    private static GameObject JumpTrigger(Transform templates)
    {
        var go = new GameObject("JumpTrigger");
        go.transform.SetParent(templates, false);
        var dots = new GameObject("HelperDots");
        dots.transform.SetParent(go.transform, false);
        // Ten dot sprites, Dot0 to Dot9, under one root that is handed over with them.
        var helpers = Enumerable.Range(0, 10).Select(i => Sprite("Dot" + i, dots.transform)).ToArray();
        Host.Add<JumpActionEffectTrigger>(go, new { _helperRoot = dots, _helpers = helpers });
        return go;
    }

    private static GameObject MultiHitEnemy(Transform templates)
    {
        var go = new GameObject("MultiHitEnemy");
        go.transform.SetParent(templates, false);
        var spriteParent = new GameObject("SpriteParent");
        spriteParent.transform.SetParent(go.transform, false);
        var death = new GameObject("DeathEffect");
        // The death effect is a separate template under Templates, not a child of the enemy.
        // Report finds its copies by the parent name DeathEffect(Clone), which instantiation gives
        // them.
        death.transform.SetParent(templates, false);
        Particles("Burst", death.transform);
        var sprite = Sprite("Sprite", spriteParent.transform);
        var helper1 = Sprite("Helper1", go.transform);
        var helper2 = Sprite("Helper2", go.transform);
        // Gets twenty-two placeholder enemy sprites, multihit_0 to multihit_21, and twelve diamond
        // ones. Each of the three diamonds sits under the sprite or helper it belongs to.
        Host.Add<MultiHitEnemy>(go, new
        {
            _deathEffectPrefab = death,
            _spriteParent = spriteParent.transform,
            _sprite = sprite,
            _helper1 = helper1,
            _helper2 = helper2,
            _sprites = Enumerable.Range(0, 22).Select(i => Placeholder("multihit_" + i)).ToArray(),
            _offbeatDiamond = Sprite("Diamond", sprite.transform),
            _offbeatDiamondHelper1 = Sprite("Diamond", helper1.transform),
            _offbeatDiamondHelper2 = Sprite("Diamond", helper2.transform),
            _diamondSprites = Enumerable.Range(0, 12).Select(i => Placeholder("diamond_" + i)).ToArray(),
        });
        return go;
    }

    private static GameObject MovingEnemy(Transform templates)
    {
        var go = new GameObject("MovingEnemy");
        go.transform.SetParent(templates, false);
        // The enemy gets the sprite's transform rather than its renderer.
        Host.Add<MovingEnemy>(go, new { _sprite = Sprite("Sprite", go.transform).transform });
        return go;
    }

    private static GameObject LevelEnd(Transform templates)
    {
        var go = new GameObject("LevelEnd");
        go.transform.SetParent(templates, false);
        Host.Add<SpriteRenderer>(go);
        // The end's particles sit under it, so they are copied along with it.
        Host.Add<LevelEnd>(go, new { _particles = new[] { Particles("Confetti", go.transform) } });
        return go;
    }

    /// <summary>A level object the generator made, not a template.</summary>
    private static bool Spawned(Component c) => c.transform.parent?.name == "Level";

    private static void Show(string key, string line, List<string> changes)
    {
        // Unlike MenuScene.Show there is no visibility check: a new key or a changed line is
        // printed.
        if (!_shown.TryGetValue(key, out var old) || old != line)
        {
            _shown[key] = line;
            changes.Add(line);
        }
    }

    /// <summary>What changed in the run: the beat, the player, the score and coins, the input markers, the level objects and the particles.</summary>
    public static void Report()
    {
        // Nothing is reported until a player exists and the music is initialised.
        if (Player.Instance == null || !MusicController.Initialized)
        {
            return;
        }
        var changes = new List<string>();
        // This summary line is printed on every call, outside the change check.
        Console.WriteLine($"beat {MusicController.CurrentBeat():0.00}  player {Player.Instance.transform.position.xy()}  score {GameController.Score}  coins {Host.FindAll<TMP_Text>().First(t => t.name == "Coins").text.Split(' ').Last()}");
        foreach (var marker in InputHelperDisplay.Markers)
        {
            // A null value means the input is still waiting.
            Show("marker" + marker.Key, $"input at beat {marker.Key}: {(marker.Value == null ? "waiting" : "hit by " + marker.Value)}", changes);
        }
        foreach (var enemy in Host.FindAll<MultiHitEnemy>().Where(Spawned))
        {
            // Inactive children are included; in the template's order, the first renderer is the
            // Sprite under SpriteParent.
            var sprite = enemy.GetComponentsInChildren<SpriteRenderer>(true).First();
            // Keyed by the first beat, so an enemy keeps one line while it moves and after it is
            // gone.
            Show("multihit" + enemy.Beats[0], $"multi-hit enemy of beat {enemy.Beats[0]}: {(enemy.gameObject.activeSelf ? $"at {sprite.transform.position.xy()}, {sprite.sprite.name}" : "gone")}", changes);
        }
        foreach (var enemy in Host.FindAll<MovingEnemy>().Where(Spawned))
        {
            Show("moving" + enemy.Beat, $"moving enemy of beat {enemy.Beat}: at {enemy.GetComponentsInChildren<SpriteRenderer>().First().transform.position.xy()}", changes);
        }
        // Picks JumpEffect and AttackEffect by the ending of their names.
        foreach (var effect in Host.FindAll<SpriteRenderer>().Where(r => r.name.EndsWith("Effect")))
        {
            Show(effect.name, $"{effect.name}: {(effect.enabled ? "shown" : "hidden")}", changes);
        }
        // Keyed by instance id, so every copied burst gets its own line.
        foreach (var burst in Host.FindAll<ParticleSystem>().Where(p => p.transform.parent?.name == "DeathEffect(Clone)"))
        {
            Show("burst" + burst.GetInstanceID(), $"death effect at {burst.transform.position.xy()}, start frame {burst.textureSheetAnimation.startFrame}", changes);
        }
        // Keyed by name, so systems that share a name, such as copies of Burst, share one line.
        foreach (var system in Host.FindAll<ParticleSystem>().Where(p => p.particleCount > 0))
        {
            Show("particles" + system.name, $"{system.name} particles: {system.particleCount}", changes);
        }
        changes.ForEach(Console.WriteLine);
    }
}
