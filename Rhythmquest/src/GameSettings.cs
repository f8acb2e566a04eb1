/*
 * Holds one live setting per id, each starting from its default, which code reads as a bool or an
 * int and can listen to for changes. Ids missing from the default table start at 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The player's game settings by id, each an int (0 and 1 for on/off ones), with their defaults.
/// </summary>
public static class GameSettings
{
    public enum Id
    {
        BeatColorAltGreen,
        BeatColorEnemies,
        EnemySpacing,
        GhostHelpers,
        OffbeatDiamondBeat,
        OffbeatDiamonds,
        ScreenFlashes,
        ScreenreaderMode,
        SectionLock,
        SoundScheduling,
    }

    public class Setting
    {
        public int Value { get; private set; }

        public event Action<int> Changed;

        public Setting(int value)
        {
            Value = value;
        }

        public void Set(int value)
        {
            Value = value;
            // Raised on every Set, even when the value has not changed.
            Changed?.Invoke(value);
        }
    }

    private static readonly Dictionary<Id, int> kDefaults = new Dictionary<Id, int>
    {
        [Id.BeatColorEnemies] = 1,
        [Id.GhostHelpers] = 1,
        [Id.OffbeatDiamonds] = (int)BeatColors.FlowPluse.Show.All,
        [Id.ScreenFlashes] = 1,
    };

    /// <summary>
    /// Built once, when the class is first used, with a Setting for every Id value, so lookups by
    /// any id always find one.
    /// </summary>
    public static readonly Dictionary<Id, Setting> ById = Enum.GetValues<Id>().ToDictionary(id => id, id => new Setting(kDefaults.GetValueOrDefault(id)));

    public static bool GetBool(Id id) => ById[id].Value != 0;

    public static int GetInt(Id id) => ById[id].Value;
}
