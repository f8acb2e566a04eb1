using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using TorvaLix;
using UnityEngine;

/// <summary>
/// The game's autoloaded global: Unity runs its start-up method before the first scene loads.
/// </summary>
public static class GlobalAutoLoad
{
    /// <summary>
    /// Resources path of the strings file: one line per key, the key, a tab, then the English text
    /// with {0}-style placeholders.
    /// </summary>
    private const string kTranslationsPath = "Translations";
    private const char kKeySeparator = '\t';

    private const string kSaveFile = "save.json";

    private static readonly JsonSerializerOptions kSaveFormat = new JsonSerializerOptions
    {
        IncludeFields = true,
        WriteIndented = true,
        Converters = { new JsonStringEnumConverter() },
    };

    private static Dictionary<string, string> _translations;

    /// <summary>
    /// Saves are written one after another, in the order they were asked for.
    /// </summary>
    private static Task _saving = Task.CompletedTask;

    /// <summary>
    /// True in a demo build (built with DEMO defined); only a test sets it otherwise.
    /// </summary>
    public static bool IsDemo { get; internal set; } =
#if DEMO
        true;
#else
        false;
#endif

    private static string SavePath => Path.Combine(Application.persistentDataPath, kSaveFile);

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void Load()
    {
        SaveData.Current = File.Exists(SavePath) ? JsonSerializer.Deserialize<SaveData>(File.ReadAllText(SavePath), kSaveFormat) : new SaveData();
        Initialization.Init();
    }

    /// <summary>
    /// Writes the save data as it is now; the file is written off the main thread.
    /// </summary>
    public static Task SaveAsync()
    {
        string path = SavePath;
        string json = JsonSerializer.Serialize(SaveData.Current, kSaveFormat);
        _saving = _saving.ContinueWith(_ => File.WriteAllText(path, json), TaskScheduler.Default);
        return _saving;
    }

    /// <summary>
    /// The text for a key with its placeholders filled from args, in order. A key with no text
    /// comes back as the key itself, so a missing translation still shows something.
    /// </summary>
    public static string Translate(string key, params object[] args)
    {
        if (_translations == null)
        {
            _translations = LoadTranslations();
        }

        if (!_translations.TryGetValue(key, out string text))
        {
            return key;
        }

        return args.Length == 0 ? text : string.Format(text, args);
    }

    private static Dictionary<string, string> LoadTranslations()
    {
        var translations = new Dictionary<string, string>();
        var asset = Resources.Load<TextAsset>(kTranslationsPath);
        if (asset == null)
        {
            Debug.LogWarningFormat("Translations not found at Resources/{0}", kTranslationsPath);
            return translations;
        }

        foreach (string line in asset.text.Split('\n'))
        {
            // Lines without a separator (blank ones included) hold no text.
            string[] parts = line.TrimEnd('\r').Split(kKeySeparator, 2);
            if (parts.Length == 2)
            {
                translations[parts[0]] = parts[1];
            }
        }

        return translations;
    }
}
