/*
 * Tests the store scene's ad button and product labels. Console output is captured in a
 * StringWriter so the ad messages can be checked. Each test instance starts its own scene and sets
 * up its own capture.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class RulesGame
{
    private readonly Host host = Scene.Start("store");
    private readonly StringWriter log = new StringWriter();

    public RulesGame()
    {
        // No ad is left ready by an earlier test.
        if (Advertisement.IsReady())
        {
            // Showing a leftover ad uses it up, and it runs before Console.SetOut, so its messages
            // stay out of the log.
            Advertisement.Show(new ShowOptions());
        }
        Console.SetOut(log);
    }

    [Theory]
    [InlineData(ShowResult.Finished, "The ad was successfully shown.")]
    [InlineData(ShowResult.Skipped, "Warning: The ad was skipped before reaching the end.")]
    [InlineData(ShowResult.Failed, "Error: The ad failed to be shown.")]
    public void ShowAdShowsTheReadyAdAndReportsItsResult(ShowResult result, string reported)
    {
        Advertisement.MakeReadyForTest(result);
        host.Run("click showAdBtn");
        // One line is written when the show starts and one for its result, each followed by the
        // platform newline.
        Assert.Equal("Showing ad now..." + Environment.NewLine + reported + Environment.NewLine, log.ToString());
        // An ad that has been shown is no longer ready.
        Assert.False(Advertisement.IsReady());
    }

    [Fact]
    public void ShowAdDoesNothingWhileNoAdIsReady()
    {
        host.Run("click showAdBtn");
        // With no ready ad nothing is written, and no exception reaches the engine loop.
        Assert.Equal(string.Empty, log.ToString());
        Assert.Empty(EngineLoop.exceptions);
    }

    private static Product Product(string title, string description, string price)
    {
        // A product is built from its metadata alone: title, description and price.
        return new Product(new ProductMetadata(title, description, price));
    }

    [Fact]
    public void UpdateTextWithANullProductLeavesTheTexts()
    {
        ProductInfo info = Host.Find("ProductInfo").GetComponent<ProductInfo>();
        info.UpdateText(Product("100 Coins", "A bag of coins", "$0.99"));
        // A null product is ignored, and the labels keep the texts set just before.
        info.UpdateText(null);
        Assert.Equal(new[] { "100 Coins", "A bag of coins", "$0.99" }, new[] { info.titleText.text, info.descriptionText.text, info.priceText.text });
    }

    [Fact]
    public void UpdateTextSkipsTextsThatAreNotSet()
    {
        ProductInfo info = Host.Find("ProductInfo").GetComponent<ProductInfo>();
        Text title = info.titleText;
        Text price = info.priceText;
        // The two labels are detached but kept in locals, to see that they were not written.
        info.titleText = null;
        info.priceText = null;
        info.UpdateText(Product("100 Coins", "A bag of coins", "$0.99"));
        Assert.Equal("A bag of coins", info.descriptionText.text);
        // Both detached labels keep their empty text, while the one still set is filled.
        Assert.Equal(string.Empty, title.text + price.text);
    }
}
