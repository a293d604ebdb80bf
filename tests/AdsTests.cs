// The background-coin panel after a long absence, its video ad from the server in the web view,
// and the banner and image ads; complete or cancel reports back to the goal that asked.
using System;
using System.IO;
using System.Linq;
using EnumCollection;
using UnityEngine;
using Xunit;
using static IncomeTests;

public class AdsTests
{
    // Three hours away with a 5-coin car: the panel offers to double the 1000 seconds' coins it paid.
    static Session AwayLong(string serverUrl = null)
    {
        // Player and Put come from IncomeTests through the static using.
        var s = Player(info => Put(info, 0, 2), serverUrl);
        EngineDriver.Pause(true);
        // Backdating the pause by three hours, 10800 s, still pays only 5000 on focus: 1000
        // seconds at 5 coins a second.
        LocalDB.LastPauseTime = DateTime.UtcNow.AddHours(-3).ToString();
        double c = Coins;
        EngineDriver.Focus(true);
        Assert.Equal(5000, Coins - c);
        Assert.True(Session.Active("BGCoinPanel") && Session.Active("doubleOffer"));
        Assert.Equal("5k", Session.TextOf("coins"));
        Assert.Equal("10k", Session.TextOf("doubledCoins"));
        return s;
    }

    /// <summary>
    /// SingleOrDefault gives null when no web view exists, which the tests read as the ad being
    /// gone, and throws if two exist.
    /// </summary>
    static UniWebView View() => UnityEngine.Object.FindObjectsOfType<UniWebView>().SingleOrDefault();

    static (adsType, adsGoal, int, bool)? Reported;
    /// <summary>
    /// Keeps the last OnAdsComplete report; the event is static, so each test that listens resets
    /// Reported first and unsubscribes in finally.
    /// </summary>
    static void Report(adsType t, adsGoal g, int id, bool ok) => Reported = (t, g, id, ok);

    [Fact]
    public void LongAbsenceCoinsAreDoubledByWatchingTheVideoToTheEnd()
    {
        using var s = AwayLong();
        s.Click("doubleCoinsButton");
        s.Until(() => Session.Active("adSlider"));
        Assert.Contains("Double Coins", View().PageText);
        Assert.True(View().Shown && Advertisments.Instance.AppGoesToBGByAds);
        // Quarter-second frames run the video to its end sooner; Coins is read only then, so the
        // next difference is the doubling alone.
        s.Until(() => Session.Active("adCompleteButton"), dt: 0.25f);
        double c = Coins;
        Press("adCompleteButton");
        Assert.Equal(5000, Coins - c);
        Assert.True(Session.Active("doubled") && !Session.Active("doubleOffer"));
        Assert.Equal("10k", Session.TextOf("coins"));
        // The web view is gone a frame after the ad closes, and the app no longer counts as sent
        // to the background by an ad.
        s.Frames(1);
        Assert.Null(View());
        Assert.False(Session.Active("adBackground") || Advertisments.Instance.AppGoesToBGByAds);
    }

    [Fact]
    public void CancelledVideoPaysNothing()
    {
        using var s = AwayLong();
        s.Click("doubleCoinsButton");
        s.Until(() => Session.Active("adSlider"));
        EngineDriver.KeyDown(KeyCode.Escape); // back asks to make sure, and the game's own back stays off
        s.Frames(1);
        Assert.True(Session.Active("adEnsureCancel") && Session.Active("BGCoinPanel"));
        // No returns to the video; Yes then cancels it, pays nothing and leaves the double offer
        // up.
        s.Click("adCancelNoButton");
        Assert.True(Session.Active("adSlider"));
        s.Click("adCancelButton");
        double c = Coins;
        Press("adCancelYesButton");
        Assert.Equal(c, Coins);
        Assert.True(Session.Active("doubleOffer"));
        s.Frames(1);
        Assert.Null(View());
        Assert.False(Advertisments.Instance.AppGoesToBGByAds);
    }

    [Fact]
    public void ServerWithNoAdFailsTheRequestAtOnce()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(dir, "ads.json"), "[]");
        var server = new GameServer.Server(0, dir);
        server.Start();
        Reported = null;
        GameEventBroadCaster.OnAdsComplete += Report;
        try
        {
            using var s = AwayLong(server.Url);
            double c = Coins;
            s.Click("doubleCoinsButton");
            s.Until(() => Reported != null);
            Assert.Equal((adsType.video, adsGoal.doubleBGcoin, 0, false), Reported);
            Assert.Null(View());
            // Coins is read before the click and idle income can still come in while waiting, so
            // the check only rules out the 5000 doubling.
            Assert.True(Session.Active("doubleOffer") && Coins - c < 5000);
        }
        finally
        {
            GameEventBroadCaster.OnAdsComplete -= Report;
            server.Stop();
        }
    }

    [Fact]
    public void BannerShowsInAStripAndGoesAfterItsTime()
    {
        using var s = Player(info => { });
        Advertisments.Instance.CallGetAdd(adsType.banner, adsGoal.doubleBGcoin, 3);
        s.Until(() => View() != null && View().Shown);
        Assert.Contains("Merge Cars", View().PageText);
        // A banner takes a strip the full screen width and 120 high at the frame's origin, without
        // autoplay and without marking the app as backgrounded.
        Assert.Equal(new Rect(0, 0, Screen.width, 120), View().Frame);
        Assert.False(Advertisments.Instance.AppGoesToBGByAds || UniWebView.AllowAutoPlay);
        // Still there after 19 one-second frames and gone after 21, so the banner's time lies
        // between the two.
        s.Frames(19, 1f);
        Assert.NotNull(View());
        s.Frames(2, 1f);
        Assert.Null(View());
    }

    [Fact]
    public void ImageAdReportsItsCloseToTheGoalAndBackClosesItUnreported()
    {
        using var s = Player(info => { });
        Reported = null;
        GameEventBroadCaster.OnAdsComplete += Report;
        try
        {
            Advertisments.Instance.CallGetAdd(adsType.image, adsGoal.doubleBGcoin, 5);
            s.Until(() => Session.Active("adCloseButton"));
            Assert.Contains("Car Shop", View().PageText);
            Assert.Equal(Screen.height / 1.15f, View().Frame.height);
            s.Click("adCloseButton");
            // Closing with the button reports success to the goal with the id given to CallGetAdd.
            Assert.Equal((adsType.image, adsGoal.doubleBGcoin, 5, true), Reported);
            Assert.Null(View());

            Reported = null;
            Advertisments.Instance.CallGetAdd(adsType.image, adsGoal.doubleBGcoin, 6);
            s.Until(() => Session.Active("adCloseButton"));
            // Escape closes the image ad without opening the exit panel and sends no report.
            EngineDriver.KeyDown(KeyCode.Escape);
            s.Frames(1);
            Assert.Null(View());
            Assert.False(Session.Active("ExitPanel") || Advertisments.Instance.AppGoesToBGByAds);
            Advertisments.Instance.InnerAds_Failed(); // the request was dropped: nothing to report
            Assert.Null(Reported);
        }
        finally
        {
            GameEventBroadCaster.OnAdsComplete -= Report;
        }
    }
}
