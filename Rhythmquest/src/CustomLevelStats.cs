/*
 * Turns action rates into a 0–100 difficulty estimate and its translated band text. It also
 * selects per-difficulty stats and reads custom-level coins and statuses from the current save
 * data, keyed by "levelName-hash".
 */
using UnityEngine;

public static class CustomLevelStats
{
    /// <summary>
    /// the 0-100 estimated difficulty of action speed and pattern complexity
    /// </summary>
    public static int EstimatedDifficulty(float actionsPerSecond, float actionsPerSecondHighestSection)
    {
        var normalizedDifficulty = NormalizedDifficulty(actionsPerSecond);
        var highestSectionDifficulty = NormalizedDifficulty(actionsPerSecondHighestSection);
        // The estimate averages the overall and busiest-section curves, then clamps and scales the
        // result. For example, 0.53 and 0.80 give 67.
        return Mathf.RoundToInt(Mathf.Clamp01((normalizedDifficulty + highestSectionDifficulty) / 2) * 100);
    }

    /// <summary>
    /// The estimate's band (five bands of 20, the top one taking 100) with the number itself.
    /// </summary>
    public static string EstimatedDifficultyText(int estimatedDifficulty0to100)
    {
        int band = Mathf.Clamp(estimatedDifficulty0to100 / 20, 0, 4);
        return GlobalAutoLoad.Translate("customlevel_estimateddifficulty", GlobalAutoLoad.Translate("customlevel_difficulty_" + band), estimatedDifficulty0to100);
    }

    public static float NormalizedDifficulty(float actionsPerSecond)
    {
        // 0 actions per second gives 0, and 3.2 per second gives atan(4) / 2.5 ≈ 0.53. The curve
        // approaches about 1.16 as the rate grows, which is why callers clamp it.
        return (Mathf.Atan(actionsPerSecond / 0.8f - 4) + Mathf.Atan(4)) / 2.5f;
    }

    public static Rhythmquest.CustomLevelDifficultyStatsProto GetDifficultyStats(Rhythmquest.CustomLevelStatsProto stats, Difficulty difficulty)
    {
        switch (difficulty)
        {
            case Difficulty.Easy:
                return stats.EasyStats;
            case Difficulty.Hard:
                return stats.HardStats;
            case Difficulty.Normal:
            // Any difficulty other than Easy or Hard returns the normal stats.
            default:
                return stats.NormalStats;
        }
    }

    public static int GetCoinScore(string levelName, string hash, int coinCount, Difficulty difficulty)
    {
        string id = levelName + "-" + hash;
        if (!SaveData.Current.Scores(difficulty).CustomLevelCoins.TryGetValue(id, out int coins))
        {
            return 0;
        }
        // A missing entry counts as 0 coins, and a stored count is kept within 0..coinCount.
        return Mathf.Clamp(coins, 0, coinCount);
    }

    public static SaveData.LevelStatus GetLevelStatus(string levelName, string hash, Difficulty difficulty)
    {
        var id = levelName + "-" + hash;
        if (!SaveData.Current.Scores(difficulty).CustomLevelStatuses.TryGetValue(id, out var status))
        {
            // A level with no saved entry reports None.
            return SaveData.LevelStatus.None;
        }
        return status;
    }
}
