using UnityEngine;

/// <summary>
/// Enemy colours by where their beat falls in the bar's beat: on the beat red, on the half blue, on
/// a quarter green (the alternative green when that setting is on), on a third yellow; anything
/// else, or every enemy with beat colours off, is white.
/// </summary>
public static class BeatColors
{
    public enum BeatColor
    {
        Red,
        Green,
        Blue,
        Yellow,
        AltGreen,
        White,
    }

    public static class FlowPluse
    {
        /// <summary>
        /// Which offbeat diamonds show.
        /// </summary>
        public enum Show
        {
            None,
            All,
        }
    }

    public static BeatColor AdvancedEnemyColor(float beat)
    {
        if (!GameSettings.GetBool(GameSettings.Id.BeatColorEnemies))
        {
            return BeatColor.White;
        }

        float fraction = beat - Mathf.Floor(beat);
        bool On(float at) => Mathf.Abs(fraction - at) < 0.01f;
        if (On(0) || On(1))
        {
            return BeatColor.Red;
        }
        if (On(0.5f))
        {
            return BeatColor.Blue;
        }
        if (On(0.25f) || On(0.75f))
        {
            return GameSettings.GetBool(GameSettings.Id.BeatColorAltGreen) ? BeatColor.AltGreen : BeatColor.Green;
        }
        if (On(1 / 3f) || On(2 / 3f))
        {
            return BeatColor.Yellow;
        }
        return BeatColor.White;
    }
}
