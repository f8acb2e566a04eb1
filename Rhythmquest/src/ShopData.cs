using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the shop sells, by purchase key: characters, followers and levels.
/// </summary>
public class ShopData
{
    public class Entry
    {
        public int Price;

        /// <summary>
        /// Whether a demo build sells it too.
        /// </summary>
        public bool DemoAllowed;
    }

    /// <summary>
    /// A character or follower: Key is its animator state and selection id (empty for none), Offset
    /// where its sprite sits on the button.
    /// </summary>
    public class Figure : Entry
    {
        public string Key;

        public Vector2 Offset;
    }

    public class Character : Figure
    {
    }

    public class Follower : Figure
    {
    }

    public class Level : Entry
    {
    }

    public static readonly Dictionary<string, Character> Characters = new Dictionary<string, Character>
    {
        ["character_knight"] = new Character { Key = "knight", Offset = new Vector2(0, 4), Price = 200 },
    };

    public static readonly Dictionary<string, Follower> Followers = new Dictionary<string, Follower>
    {
        ["follower_ghost"] = new Follower { Key = "ghost", Offset = new Vector2(0, 8), Price = 150, DemoAllowed = true },
    };

    public static readonly Dictionary<string, Level> Levels = new Dictionary<string, Level>
    {
        ["level_bonus"] = new Level { Price = 300 },
    };

    /// <summary>
    /// The entry with this purchase key, or null.
    /// </summary>
    public static Entry Find(string key)
    {
        if (Characters.TryGetValue(key, out Character character))
        {
            return character;
        }

        if (Followers.TryGetValue(key, out Follower follower))
        {
            return follower;
        }

        return Levels.TryGetValue(key, out Level level) ? level : null;
    }
}
