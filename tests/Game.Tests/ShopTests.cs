/*
 * Drives the shop menus over the fixture's save and checks what the player sees and what the save
 * records. This covers the animated coin counter and its announcements, figure button states, the
 * coin ledger text, the respawn medal layout, medal thresholds, and purchases read back from disk.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

/// <summary>
/// The shop over a save with 300 coins from levels and nothing bought: the knight costs 200 (not
/// sold in a demo), the ghost 150 and the bonus level 300.
/// </summary>
public class ShopTests : MenuSceneFixture
{
    /// <summary>
    /// 180 normal plus 120 hard coins on level_1 give the 300 total.
    /// </summary>
    public ShopTests() : base("{\"NormalScores\": {\"LevelCoins\": {\"level_1\": 180}}, \"HardScores\": {\"LevelCoins\": {\"level_1\": 120}}}")
    {
    }

    /// <summary>
    /// Strips rich-text tags but keeps their content, so
    /// "&lt;color=#FFFFFF00&gt;0&lt;/color&gt;300" becomes "0300".
    /// </summary>
    private static string Shown(TMP_Text text) => System.Text.RegularExpressions.Regex.Replace(text.text, "<[^>]+>", "");

    [Fact]
    public void ShopAreaPulsesFromTwoHundredFiftyAndCountsDownAfterAPurchase()
    {
        var coins = Find<TMP_Text>("Coins");
        var area = Find<ShopArea>("Shop");
        // With the accessibility manager active, the area logs a "Screen reader:" line with its
        // coin count.
        UAP_AccessibilityManager.Active = true;
        Host.Step();
        Assert.Equal("300", Shown(coins));
        Assert.DoesNotContain("FFFFFFFF", coins.text);
        Assert.True(Find<Image>("NewHighlight").enabled);
        Assert.Equal(1, Logged("Screen reader: Shop, 300 coins"));

        // Spending counts down over a second without the coin sound; the spoken count moves at once.
        MenuButton.ClickHandler("buy_character_knight");
        Host.Run(30);
        // Halfway through, the shown count lies strictly between the old 300 and the new 100, and
        // the coin icon is scaled up.
        Assert.InRange(int.Parse(Shown(coins)), 101, 299);
        Assert.True(Find<CoinIcon>("CoinIcon").transform.localScale.x > 1);
        Assert.Equal(1, Logged("Screen reader: Shop, 100 coins"));
        Host.Run(31);
        // After 61 frames in all, the count has reached 100 and the text now carries the FFFFFFFF
        // colour tag.
        Assert.Equal("100", Shown(coins));
        Assert.Contains("FFFFFFFF", coins.text);
        Assert.False(Find<Image>("NewHighlight").enabled);
        Assert.Equal(0, Logged("coincount_bronze"));

        // An override is shown after one step. Clearing it makes the count rise back to 100,
        // playing the bronze coin sound once.
        area.SetCountOverride(40);
        Host.Step();
        Assert.Equal("40", Shown(coins));
        area.SetCountOverride(null);
        Assert.Equal(1, Logged("coincount_bronze"));
        Host.Run(61);
        Assert.Equal("100", Shown(coins));

        // A gain of five or less counts up silently.
        area.SetCountOverride(95);
        area.SetCountOverride(null);
        Assert.Equal(1, Logged("coincount_bronze"));
    }

    [Fact]
    public void FigureButtonsShowSelectedOwnedDemoLockedUnaffordableAndBuyableInThatOrder()
    {
        Open("shop");
        var knight = Find<MenuButton>("character_knight");
        var status = Find<TMP_Text>("knightStatus");
        // The status shows the price with a leading space while the knight is still buyable.
        Assert.Equal(" 200", Shown(status));
        Assert.False(knight.Locked);

        GlobalAutoLoad.IsDemo = true;
        Host.Step();
        // In a demo the knight is locked, its price is hidden and its lock image is shown, but the
        // ghost stays open. Pressing the knight opens the promo overlay and buys nothing.
        Assert.True(knight.Locked);
        Assert.False(status.enabled);
        Assert.True(Find<Image>("knightLock").enabled);
        Assert.False(Find<MenuButton>("follower_ghost").Locked);
        Press(knight);
        Assert.True(Find<MenuOverlay>("demopromo").gameObject.activeSelf);
        Assert.False(SaveData.Current.ShopPurchases["character_knight"]);
        Tap("Submit");
        GlobalAutoLoad.IsDemo = false;

        // The ghost leaves 150, less than the knight's price.
        Press(Find<MenuButton>("follower_ghost"));
        // After the ghost is bought, 150 coins are less than 200, so the knight locks with an
        // empty LockAction but still shows its price. The owned ghost shows no status.
        Assert.True(knight.Locked);
        Assert.Equal("", knight.LockAction);
        Assert.Equal(" 200", Shown(status));
        Assert.Equal("", Shown(Find<TMP_Text>("ghostStatus")));

        SaveData.Current.SelectedFollower = "ghost";
        SaveData.Current.ShopPurchases["character_knight"] = true;
        Host.Step();
        // Once the knight is owned and the ghost is selected, the knight's status clears, and only
        // the ghost shows "Selected" and a highlight.
        Assert.False(knight.Locked);
        Assert.Equal("", status.text);
        Assert.Equal("Selected", Find<TMP_Text>("ghostStatus").text);
        Assert.True(Find<Image>("ghostHighlight").enabled);
        Assert.False(Find<Image>("knightHighlight").enabled);
    }

    [Fact]
    public void CoinCountsFadeInOnShopMenusAndStepAHundredASecond()
    {
        var counts = Find<CanvasGroup>("CoinCounts");
        var text = Find<TMP_Text>("Counts");
        MenuButton.ClickHandler("switch_shop");
        Host.Run(10);
        Assert.Equal(0, counts.alpha);
        Host.Run(30);
        Assert.Equal(1, counts.alpha);
        // After the sprite tag is replaced with "[coin_0]", the lines are total, minus spent, and
        // remaining. Transparent zeros pad each figure to four digits, e.g. "0300".
        Assert.Equal("[coin_0] <color=#FFFFFF00>0</color>300\n- [coin_0] <color=#FFFFFF00>000</color>0\n\n[coin_0] <color=#FFFFFF00>0</color>300",
            text.text.Replace("<voffset=4m><sprite name=\"coin_0\"></voffset>", "[coin_0]"));

        // Spending 200 steps 100 per second: after one second spent shows 100 and remaining 200,
        // and after two seconds 200 and 100.
        MenuButton.ClickHandler("buy_character_knight");
        Host.RunSeconds(1);
        Assert.Contains("- [coin_0] <color=#FFFFFF00>0</color>100\n\n[coin_0] <color=#FFFFFF00>0</color>200", text.text.Replace("<voffset=4m><sprite name=\"coin_0\"></voffset>", "[coin_0]"));
        Host.RunSeconds(1);
        Assert.EndsWith("</color>200\n\n[coin_0] <color=#FFFFFF00>0</color>100", text.text.Replace("<voffset=4m><sprite name=\"coin_0\"></voffset>", "[coin_0]"));

        Open("shoplevels");
        // The group stays shown between shop menus and fades out within 16 frames of switching to
        // the main menu.
        Assert.Equal(1, counts.alpha);
        MenuButton.ClickHandler("switch_main");
        Host.Run(16);
        Assert.Equal(0, counts.alpha);
    }

    [Fact]
    public void RespawnMedalShowsTheMedalOfTheCoinsOrTheRespawnsCentredWithTheText()
    {
        var ui = Find<RespawnMedalUi>("Result");
        var text = Find<TMP_Text>("Respawns");
        var box = (RectTransform)text.transform.parent;
        var medal = Find<MedalIcon>("Medal");
        ui.Set(3, 50, 100, true, false);
        Assert.Equal(MedalIcon.MedalType.Bronze, medal.Type);
        Assert.Equal("Respawns: 3", text.text);
        Assert.False(text.GetComponent<PulsingGraphic>().enabled);
        // "Respawns: 3" is 198 wide and the medal 40: together they span -119 to 119.
        Assert.Equal(-20, box.anchoredPosition.x);
        Assert.Equal(99, ((RectTransform)medal.transform).anchoredPosition.x);
        Assert.Equal("Respawns: 3, Bronze medal", ui.GetUapString());

        // A respawn count of -1 shows "?". 10 of 100 coins earns no medal, so the medal is hidden
        // and the text is centred at 0.
        ui.Set(-1, 10, 100, true, false);
        Assert.Equal("Respawns: ?", text.text);
        Assert.False(medal.gameObject.activeSelf);
        Assert.Equal(0, box.anchoredPosition.x);

        // The fourth argument decides between the pulsing yellow "Perfect!" and the plain "Perfect
        // clear!".
        ui.Set(4, 100, 100, true, true);
        Assert.Equal("Perfect!", text.text);
        Assert.Equal(new Color(1, 1, 0), text.color);
        Assert.True(text.GetComponent<PulsingGraphic>().enabled);
        Assert.Equal("Perfect!, Perfect medal", ui.GetUapString());
        ui.Set(4, 100, 100, false, false);
        Assert.Equal("Perfect clear!", text.text);
        Assert.False(text.GetComponent<PulsingGraphic>().enabled);
    }

    [Theory]
    [InlineData(0, 0, MedalIcon.MedalType.None)]
    [InlineData(49, 100, MedalIcon.MedalType.None)]
    [InlineData(50, 100, MedalIcon.MedalType.Bronze)]
    [InlineData(75, 100, MedalIcon.MedalType.Silver)]
    [InlineData(89, 100, MedalIcon.MedalType.Silver)]
    [InlineData(90, 100, MedalIcon.MedalType.Gold)]
    [InlineData(100, 100, MedalIcon.MedalType.Perfect)]
    public void MedalOfACoinShare(int coins, int coinMax, MedalIcon.MedalType medal)
    {
        // Bronze starts at 50%, silver at 75%, gold at 90% and perfect at 100%. 0 of 0 gives no
        // medal.
        Assert.Equal(medal, SaveData.MedalType(coins, coinMax));
    }

    [Fact]
    public void BuyingTakesOnlyWhatIsForSaleAndAffordableAndIsReadBackAtStart()
    {
        var save = SaveData.Current;
        // Unknown items and any purchase made in a demo are ignored. The ghost takes 150, after
        // which the knight (200) and the bonus level (300) are unaffordable.
        save.Buy("nothing");
        GlobalAutoLoad.IsDemo = true;
        save.Buy("character_knight");
        save.Buy("follower_ghost");
        GlobalAutoLoad.IsDemo = false;
        save.Buy("follower_ghost");
        save.Buy("character_knight");
        save.Buy("level_bonus");
        Assert.Equal(150, save.CoinSpentCount());
        Assert.Equal(150, save.RemainingCoinCount());
        Assert.False(save.ShopPurchases["character_knight"]);

        // Steps frames until the save file on disk names the ghost. After Start, the loaded save
        // still owns it and shows 300 earned with 150 left.
        Assert.True(Host.RunUntil(() => File.ReadAllText(SavePath).Contains("follower_ghost")));
        Start();
        Assert.True(SaveData.Current.ShopPurchases["follower_ghost"]);
        Assert.Equal(300, SaveData.Current.CoinCount());
        Assert.Equal("150", Shown(Find<TMP_Text>("Coins")));
    }
}
