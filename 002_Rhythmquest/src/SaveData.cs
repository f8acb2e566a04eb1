using System;
using System.Collections.Generic;

/// <summary>
/// The player's progress. GlobalAutoLoad reads it back at start and writes it with SaveAsync.
/// </summary>
[Serializable]
public class SaveData
{
    public enum LevelStatus
    {
        None,
        NotPlayed,
        Played,
    }

    /// <summary>
    /// The scores of one difficulty. Custom levels are keyed by level name, "-" and hash.
    /// </summary>
    [Serializable]
    public class ScoreData
    {
        public Dictionary<string, int> CustomLevelCoins = new Dictionary<string, int>();
        public Dictionary<string, LevelStatus> CustomLevelStatuses = new Dictionary<string, LevelStatus>();
    }

    public static SaveData Current { get; set; } = new SaveData();

    public ScoreData EasyScores = new ScoreData();
    public ScoreData NormalScores = new ScoreData();
    public ScoreData HardScores = new ScoreData();

    /// <summary>
    /// Unknown difficulty values give the normal scores.
    /// </summary>
    public ScoreData Scores(Difficulty difficulty)
    {
        switch (difficulty)
        {
            case Difficulty.Easy:
                return EasyScores;
            case Difficulty.Hard:
                return HardScores;
            default:
                return NormalScores;
        }
    }
}
