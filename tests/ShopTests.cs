/*
 * Works the shop, skins and coin packs through the buttons Buy, Use and Cancel followed by a skin
 * index, plus BuyCoins and Pack1 to Pack6, and checks what is kept between launches. A new install
 * starts with 50 coins and skin 0 selected. The coin-pack purchase result depends on
 * UnityPurchasing.StandInPays, which one test switches on and always resets. Another test starts
 * the game as a separate process under mono with its own preferences file and commands on standard
 * input, to see the store prices and declined purchases.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// The result lists, in skin order, which of each skin's buttons are active: Buy when not
    /// owned, Use when owned but not selected, and Cancel when selected.
    /// </summary>
    static string Tappable(GameScene scene) => string.Join(",", Enumerable.Range(0, 4)
        .SelectMany(i => new[] { "Buy" + i, "Use" + i, "Cancel" + i }).Where(b => scene.buttons[b].gameObject.activeInHierarchy));

    [Fact]
    public void TheShopShowsEverySkinAndBuyingTakesCoinsOnlyWhenThereAreEnough()
    {
        GameScene scene = Launch.Fresh();
        foreach (SkinGridItem item in scene.skinItems)
        {
            // The turbo bar is duration / 10 (6 s gives 0.6), and the reload bar is 1 - 0.03 *
            // (reload - 30), so 30 s fills it and 45 s gives 0.55.
            Assert.Equal(item.skin.turboDuration / 10, item.progresTurboTime.fillAmount, 4);
            Assert.Equal(1 - 0.03f * (item.skin.turboReLoad - 30), item.progresReload.fillAmount, 4);
            Assert.Same(item.skin.sprite, item.skinImage.sprite);
        }
        Assert.Equal("Cancel0,Buy1,Buy2,Buy3", Tappable(scene));
        Assert.Equal(new[] { "40", "120", "500" }, new[] { 1, 2, 3 }.Select(i => Launch.Text("Skin" + i + "Cost").text));

        Assert.True(scene.Click("Buy1"));
        // Skin 1 costs 40, leaving 50 - 40 = 10; the skin is selected at once and its purchase is
        // saved under premium01.
        Assert.Equal(10, Items.coinCountPlayerHas);
        Assert.Equal("10", Launch.Text("CoinCount").text);
        Assert.Equal("Use0,Cancel1,Buy2,Buy3", Tappable(scene));
        Assert.Equal(1, Items.lastSelectedSkinID);
        Assert.Equal(1, PlayerPrefs.GetInt("premium01"));

        Assert.True(scene.Click("Buy2"));
        // Skin 2 costs 120, more than the 10 coins left, so the coin panel opens and nothing else
        // changes.
        Assert.True(scene.ui.coinBuyPanel.activeSelf);
        Assert.Equal(10, Items.coinCountPlayerHas);
        Assert.Equal("Use0,Cancel1,Buy2,Buy3", Tappable(scene));
    }

    [Fact]
    public void UseAndCancelMoveTheSelectionAndTheNextRoundTakesTheSkin()
    {
        GameScene scene = Launch.Fresh();
        scene.Click("Buy1");
        scene.Click("Use0");
        Assert.Equal("Cancel0,Use1,Buy2,Buy3", Tappable(scene));
        scene.Click("Use1");
        // Cancelling the selected skin goes back to skin 0.
        scene.Click("Cancel1");
        Assert.Equal("Cancel0,Use1,Buy2,Buy3", Tappable(scene));
        Assert.Equal(0, Items.lastSelectedSkinID);
        // The player takes skin 0 as well, before any round starts.
        Assert.Equal(0, scene.player.skin.skinId);

        scene.Click("Use1");
        scene.Click("Play");
        Skin skin = scene.skinItems[1].skin;
        Assert.Same(skin.sprite, scene.player._sprite.sprite);
        Color color = scene.player.playerColor;
        // The player's colour only has to lie within 0.11 of the skin's colour on each channel.
        Assert.All(new[] { color.r - skin.color.r, color.g - skin.color.g, color.b - skin.color.b },
            d => Assert.InRange(d, -0.11f, 0.11f));
        scene.Click("Turbo");
        // The reload follows the skin's turboReLoad: still disabled 0.1 s before it ends and
        // available 0.1 s after.
        scene.Run(skin.turboReLoad - 0.1f);
        Assert.False(scene.Click("Turbo"));
        scene.Run(0.2f);
        Assert.True(scene.Click("Turbo"));
    }

    [Fact]
    public void APaidCoinPackAddsItsCoinsAndTurnsTheAdsOff()
    {
        GameScene scene = Launch.Fresh();
        scene.Click("BuyCoins");
        // With StandInPays on, the test expects each pack to be paid for; the finally block turns
        // it off so that later tests see purchases declined.
        UnityPurchasing.StandInPays = true;
        try
        {
            int[] coins = { 600, 1300, 4200, 9500, 20000, 56000 };
            int expected = 50;
            for (int pack = 1; pack <= 6; pack++)
            {
                Assert.True(scene.Click("Pack" + pack));
                // The running total goes 650, 1950, 6150, 15650, 35650 and ends at 91650.
                expected += coins[pack - 1];
                Assert.Equal(expected, Items.coinCountPlayerHas);
            }
            Assert.Equal(expected.ToString(), Launch.Text("CoinCount").text);
            // A paid pack also switches the ads off.
            Assert.True(Items.IsNoAds);
        }
        finally
        {
            UnityPurchasing.StandInPays = false;
        }
    }

    static string Start(string prefs, string input)
    {
        // The game runs under mono from the test folder, with PLAYERPREFS_FILE pointing at its own
        // file so that it shares no saved state with the in-process launches.
        ProcessStartInfo start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Example.exe"))
        {
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        start.EnvironmentVariables["PLAYERPREFS_FILE"] = prefs;
        using (Process game = Process.Start(start))
        {
            game.StandardInput.Write(input);
            // Closing standard input ends the command list so the game can exit; output is read to
            // the end before waiting for the exit.
            game.StandardInput.Close();
            string output = game.StandardOutput.ReadToEnd();
            game.WaitForExit();
            return output;
        }
    }

    [Fact]
    public void FromTheStartThePacksShowTheStorePricesAndPurchasesAreDeclined()
    {
        string prefs = Path.GetTempFileName();
        // GetTempFileName creates the file, so it is deleted to make the game start as a new
        // install.
        File.Delete(prefs);
        string output = Start(prefs, "click BuyCoins\nclick Pack3\nclick Restore\nshow\n");
        File.Delete(prefs);

        string[] prices = { "$0.99", "$1.99", "$4.99", "$9.99", "$19.99", "$49.99" };
        for (int pack = 1; pack <= 6; pack++)
            Assert.Contains("Pack" + pack + "Price: " + prices[pack - 1] + "\n", output);
        Assert.Contains("OnPurchaseFailed: FAIL. Product: 'com.obterio.hex.pack3', PurchaseFailureReason: PaymentDeclined", output);
        // The declined purchase leaves the starting 50 coins.
        Assert.Contains("CoinCount: 50\n", output);
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform.", output);
    }

    [Fact]
    public void BestScoreCoinsAndSkinsAreKeptAcrossRuns()
    {
        GameScene scene = Launch.Fresh();
        Launch.AiOff(scene);
        scene.Click("Buy1");
        scene.Click("Play");
        Launch.CaptureLoop(scene);
        int best = Items.bestScore;
        Assert.True(best > 37);
        // Quitting saves the best score, coins and skins, and Launch.Again loads them back.
        Engine.Quit();

        scene = Launch.Again();
        Assert.Equal("Best Score\n" + best, scene.ui.bestScore.text);
        Assert.Equal("10", Launch.Text("CoinCount").text);
        Assert.Equal("Use0,Cancel1,Buy2,Buy3", Tappable(scene));
        Assert.Equal(1, scene.player.skin.skinId);
    }
}
