// The start: does the host's part for the game's scripts (builds what a scene would hold, runs frames, feeds input).
using System;
using System.Collections.Generic;
using System.Globalization;
using TorvaLix;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityStandIn;

public static class Program
{
    /// <summary>
    /// Fixed length of one frame, 1/60 s; every Step and Run below uses it, so "wait 60" advances
    /// one simulated second.
    /// </summary>
    private const float kFrame = 1f / 60f;

    /// <summary>
    /// Reporter called after each handled input line. Each scene's builder swaps in its own before
    /// building, so the output follows whichever scene was booted.
    /// </summary>
    private static Action _report = Report;

    /// <summary>Direction words also move the UI's Navigate action.</summary>
    private static readonly Dictionary<string, Vector2> kDirections = new Dictionary<string, Vector2>
    {
        ["up"] = Vector2.up, ["down"] = -Vector2.up, ["left"] = -Vector2.right, ["right"] = Vector2.right,
    };

    /// <summary>
    /// Takes the scene name from args[0], menu by default, and for customlevel a level path from
    /// args[1]. It then reads one command per line from standard input until quit, end of input or
    /// the host quitting. The exit code is 2 for an unknown scene and 0 otherwise.
    /// </summary>
    public static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "menu";
        Host.LogWriter = Console.Out;
        Host.RegisterScene("platformer", () => { _report = Report; BuildPlatformer(); });
        Host.RegisterScene("menu", () => { _report = MenuScene.Report; MenuScene.Build(); });
        Host.RegisterScene("customlevel", () => { _report = LevelScene.Report; LevelScene.Build(); });
        Host.RegisterScene("editor", () => { _report = EditorScene.Report; EditorScene.Build(); });
        if (scene == "customlevel")
        {
            // Assigned before Host.Boot runs; a missing second argument leaves the path null.
            CustomLevelController.PathToLoad = args.Length > 1 ? args[1] : null;
        }
        // Registration has to come first, since HasScene only knows the names registered above.
        if (!Host.HasScene(scene))
        {
            Console.Error.WriteLine($"Unknown scene '{scene}'. Scenes: menu, customlevel <level file>, editor, platformer");
            return 2;
        }
        Host.Boot(typeof(GlobalAutoLoad).Assembly, scene);
        // Sixty frames, one simulated second, run and are reported once before the first input
        // line is read.
        Host.Run(60, kFrame);
        _report();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Empty entries are dropped, so "press   jump" gives two words. Blank lines and lines
            // starting with # are skipped with no step and no report.
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }
            switch (words[0])
            {
                case "press":
                case "release":
                    // press gives 1 and release gives 0. For up, down, left and right the same
                    // value scales the direction into Navigate, so "release left" zeroes Navigate.
                    // One frame is then stepped so the change takes effect.
                    float value = words[0] == "press" ? 1 : 0;
                    Host.SetInput(words[1], value);
                    if (kDirections.TryGetValue(words[1], out var direction))
                    {
                        Host.SetInput("Navigate", direction * value);
                    }
                    Host.Step(kFrame);
                    break;
                case "point":
                    // Coordinates use the invariant culture, so "12.5" parses with a dot in any
                    // locale.
                    Host.SetInput("Point", new Vector2(Number(words[1]), Number(words[2])));
                    Host.Step(kFrame);
                    break;
                case "scroll":
                    // The scroll is a one-frame pulse: the amount is set, one frame runs, then it
                    // is reset to zero without another step, so the next frame sees no scroll.
                    Host.SetInput("ScrollWheel", new Vector2(0, Number(words[1])));
                    Host.Step(kFrame);
                    Host.SetInput("ScrollWheel", Vector2.zero);
                    break;
                case "setting":
                    // The id must name a GameSettings.Id member and the value must be an integer;
                    // otherwise Enum.Parse or int.Parse throws and ends the program.
                    GameSettings.ById[Enum.Parse<GameSettings.Id>(words[1])].Set(int.Parse(words[2], CultureInfo.InvariantCulture));
                    Host.Step(kFrame);
                    break;
                case "file":
                    // Substring(5) removes "file " from the trimmed line, so a path containing
                    // spaces stays whole; "file" on its own answers null.
                    NativeDialogs.FileDialog.Answer(words.Length > 1 ? line.Trim().Substring(5) : null);
                    Host.Step(kFrame);
                    break;
                case "practice":
                    // Only "on" turns practice mode on. No frame is stepped, but the report still
                    // runs.
                    GameController.PracticeMode = words[1] == "on";
                    break;
                case "wait":
                    // Without a count, one frame runs.
                    Host.Run(words.Length > 1 ? int.Parse(words[1], CultureInfo.InvariantCulture) : 1, kFrame);
                    break;
                case "quit":
                    return 0;
                default:
                    Console.WriteLine("Input lines: press <action>, release <action>, point <x> <y>, scroll <amount>, setting <id> <value>, practice on|off, file [path], wait <frames>, quit");
                    // Unknown commands print the help and skip both the report and the quit check.
                    continue;
            }
            _report();
            // Checked after every handled command, so a scene that quits ends the program with 0.
            if (Host.HasQuit)
            {
                return 0;
            }
        }
        return 0;
    }

    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    /// <summary>
    /// The last printed report; a report equal to it is not printed again, so only movement
    /// produces output.
    /// </summary>
    private static string _lastReport = "";

    /// <summary>Prints what changed on screen: the positions of the moving objects.</summary>
    private static void Report()
    {
        // Each object found adds its name and 2D position followed by two spaces. Objects absent
        // from the scene are left out, and the trailing spaces are trimmed when printing.
        var report = "";
        foreach (var name in new[] { "Player", "Box", "Main Camera", "Backdrop" })
        {
            var go = GameObject.Find(name);
            if (go != null)
            {
                report += $"{name} {go.transform.position.xy()}  ";
            }
        }
        if (report != _lastReport)
        {
            Console.WriteLine(report.TrimEnd());
            _lastReport = report;
        }
    }

    /// <summary>
    /// Creates a named object at a world position with a BoxCollider2D of the given size at its
    /// default zero offset; the parent defaults to none.
    /// </summary>
    private static GameObject Box(string name, Vector2 position, Vector2 size, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        go.transform.parent = parent;
        go.AddComponent<BoxCollider2D>().size = size;
        return go;
    }

    /// <summary>
    /// The TorvaLix library's example scene: ground with a step slope, a one-way platform, a
    /// pushable box, a player box, a backdrop and a camera that follows the player.
    /// </summary>
    private static void BuildPlatformer()
    {
        // 1000 wide and 20 high at y -10, so its top surface is at y 0.
        Box("Ground", new Vector2(0, -10), new Vector2(1000, 20));
        for (int i = 0; i < 20; i++)
        {
            // Column i is 1 wide at x 100.5 + i and 0.5 + i high, centred at half its height so
            // its bottom rests on y 0. The tops rise from 0.5 to 19.5, one unit per unit of x,
            // between x 100 and 120.
            Box("Slope", new Vector2(100 + i + 0.5f, 0.25f + 0.5f * i), new Vector2(1, 0.5f + i));
        }
        // 40 by 4 at (-20, 12), so it spans x -40 to 0 with its top at y 14.
        var platform = Box("Platform", new Vector2(-20, 12), new Vector2(40, 4));
        Host.Add<OneWayPlatformCollidable>(platform);

        var box = Box("Box", new Vector2(-60, 8), new Vector2(16, 16));
        // (LayerMask)(-1) sets every bit, so the mask includes every layer.
        Host.Add<PlatformerPhysics>(box, new { CollisionMask = (LayerMask)(-1) });
        Host.Add<MovementTransferCollidable>(box);

        var player = Box("Player", new Vector2(30, 40), new Vector2(12, 16));
        Host.Add<PlatformerPhysics>(player, new { CollisionMask = (LayerMask)(-1) });
        Host.Add<PlatformerVelocity>(player);
        Host.Add<PlatformerJumpGravity>(player, new { _jumpAction = new InputAction("jump") });
        var jump = Host.Add<PlatformerJump>(player, new { _jumpAction = new InputAction("jump"), JumpCount = 2 });
        // Each call prints the number the jump event passes, as "Jump n".
        jump.JumpEvent.AddListener(n => Console.WriteLine($"Jump {n}"));
        Host.Add<PlatformerHorizontalMovement>(player, new { _leftAction = new InputAction("left"), _rightAction = new InputAction("right") });

        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        // Parented to the player with a local offset of -10 on z, so it moves with the player; the
        // report lists its world position too.
        camera.transform.SetParent(player.transform, false);
        camera.transform.localPosition = new Vector3(0, 0, -10);
        Host.Add<Camera>(camera);
        Host.Add<PixelPerfectCamera>(camera);
        Host.Add<AutomaticLetterboxer>(camera);

        var hud = new GameObject("Hud");
        Host.Add<CameraFollower>(hud);

        var texture = new Texture2D(64, 32);
        // Covers the whole 64 by 32 texture with a centred pivot at one pixel per unit, so the
        // sprite is 64 by 32 world units.
        var sprite = Sprite.Create(texture, new Rect(0, 0, 64, 32), new Vector2(0.5f, 0.5f), 1);
        sprite.name = "world1_floor";
        var backdrop = new GameObject("Backdrop");
        var renderer = Host.Add<SpriteRenderer>(backdrop);
        renderer.sprite = sprite;
        renderer.drawMode = SpriteDrawMode.Tiled;
        Host.Add<Backdrop>(backdrop, new { PixelClamping = true });

        var music = new GameObject("Music");
        Host.Add<MusicPlayer>(music, new { _clip = Resources.Load<AudioClip>("Music/world1") });
    }
}
