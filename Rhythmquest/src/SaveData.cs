using System;
using System.Collections.Generic;
using System.Linq;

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
    /// The scores of one difficulty. The game's own levels are keyed by level key, custom levels by
    /// level name, "-" and hash.
    /// </summary>
    [Serializable]
    public class ScoreData
    {
        public Dictionary<string, int> LevelCoins = new Dictionary<string, int>();
        public Dictionary<string, int> CustomLevelCoins = new Dictionary<string, int>();
        public Dictionary<string, LevelStatus> CustomLevelStatuses = new Dictionary<string, LevelStatus>();
    }

    /// <summary>
    /// What was bought in the shop, by purchase key; an entry never bought reads as false.
    /// </summary>
    [Serializable]
    public class PurchaseData : Dictionary<string, bool>
    {
        public new bool this[string key]
        {
            get => TryGetValue(key, out bool bought) && bought;
            set => base[key] = value;
        }
    }

    /// <summary>
    /// Shares of a level's coins that earn a medal below a perfect clear.
    /// </summary>
    private const float kGoldShare = 0.9f;
    private const float kSilverShare = 0.75f;
    private const float kBronzeShare = 0.5f;

    public static SaveData Current { get; set; } = new SaveData();

    public static event Action OnPurchase;

    public ScoreData EasyScores = new ScoreData();
    public ScoreData NormalScores = new ScoreData();
    public ScoreData HardScores = new ScoreData();

    /// <summary>
    /// Character and follower keys; an empty key is the starting look.
    /// </summary>
    public string SelectedCharacter = "";
    public string SelectedFollower = "";

    public PurchaseData ShopPurchases = new PurchaseData();

    /// <summary>
    /// All the coins make a perfect clear; below that the share collected gives gold, silver or
    /// bronze. A level without coins has no medal.
    /// </summary>
    public static MedalIcon.MedalType MedalType(int coins, int coinMax)
    {
        if (coinMax <= 0)
        {
            return MedalIcon.MedalType.None;
        }

        float share = (float)coins / coinMax;
        if (share >= 1f)
        {
            return MedalIcon.MedalType.Perfect;
        }

        if (share >= kGoldShare)
        {
            return MedalIcon.MedalType.Gold;
        }

        if (share >= kSilverShare)
        {
            return MedalIcon.MedalType.Silver;
        }

        return share >= kBronzeShare ? MedalIcon.MedalType.Bronze : MedalIcon.MedalType.None;
    }

    /// <summary>
    /// The coins collected in the game's own levels, on every difficulty.
    /// </summary>
    public int CoinCount() => new[] { EasyScores, NormalScores, HardScores }.Sum(scores => scores.LevelCoins.Values.Sum());

    /// <summary>
    /// The prices of what was bought.
    /// </summary>
    public int CoinSpentCount() => ShopPurchases.Where(purchase => purchase.Value).Sum(purchase => ShopData.Find(purchase.Key)?.Price ?? 0);

    public int RemainingCoinCount() => CoinCount() - CoinSpentCount();

    /// <summary>
    /// Buys the shop entry, then saves, if it is for sale in this build, not bought yet and the
    /// remaining coins cover its price; otherwise nothing happens.
    /// </summary>
    public void Buy(string key)
    {
        ShopData.Entry entry = ShopData.Find(key);
        if (entry == null || ShopPurchases[key] || entry.Price > RemainingCoinCount() || (GlobalAutoLoad.IsDemo && !entry.DemoAllowed))
        {
            return;
        }

        ShopPurchases[key] = true;
        OnPurchase?.Invoke();
        GlobalAutoLoad.SaveAsync();
    }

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
