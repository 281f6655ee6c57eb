/*
 * Plays input into the animation-test and store scenes and checks an attack's normalised time, the
 * ad label and button, and the product labels.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

// One test a job of the animation test and the store, acting through the example host.
public class GameJobTests
{
    [Fact]
    public void ClickTimesTheAttackAtItsPlaySpeed()
    {
        Host host = Scene.Start("animation-test");
        // One click starts the attack, then half a second passes.
        host.Act("button 0 down\nbutton 0 up\nwait 0.5");
        Test test = Scene.Get<Test>("role_a(Clone)");
        Assert.Equal(2f, test.playTime);
        // With a play time of 2, 0.5 s of play gives a time of 0.5 / 2 = 0.25, allowed to be off
        // by up to 0.021.
        Assert.Equal(0.5f / test.playTime, test.time, 0.021f);
    }

    [Fact]
    public void AdLabelWaitsAndTheButtonShowsOnlyAReadyAd()
    {
        Host host = Scene.Start("store");
        // The label waits until an ad is ready, switches to "OK!!!" once readiness is seen within
        // a 0.02 s wait, and waits again after the shown ad is used up.
        Assert.Equal("等待广告资源下载！！！", Scene.Get<Text>("tex").text);
        Advertisement.MakeReadyForTest(ShowResult.Finished);
        host.Run("wait 0.02");
        Assert.Equal("OK!!!", Scene.Get<Text>("tex").text);
        host.Run("click showAdBtn");
        Assert.False(Advertisement.IsReady());
        Assert.Equal("等待广告资源下载！！！", Scene.Get<Text>("tex").text);
    }

    [Fact]
    public void ProductLabelsShowTheStoresTexts()
    {
        Host host = Scene.Start("store");
        // Each product line gives an id, then title, description and price split by '|'; only the
        // first product's texts reach the labels.
        host.Act("product coins_100 100 Coins|A bag of coins|$0.99\nproduct gems X|Y|Z");
        Assert.Equal("100 Coins", Scene.Get<Text>("titleText").text);
        Assert.Equal("A bag of coins", Scene.Get<Text>("descriptionText").text);
        Assert.Equal("$0.99", Scene.Get<Text>("priceText").text);
    }
}
