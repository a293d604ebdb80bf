// Idle income, the per-level helps, achievements, the test shop, away income.
using System;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Checks coin income and its extras by driving the game through a Session. Player signs up once,
/// edits the saved game info through the caller's setup, marks both manager messages seen, and
/// starts a second Session from the saved prefs, so each test begins at main with a chosen board.
/// Put places a car of a given level on a tile, Tick waits for the coin total to change and returns
/// the difference, and Press fires a button's onClick without running a frame. Together they cover
/// per-tick income, double production, the test shop, away and relaunch income, the level help and
/// achievements.
/// </summary>
public class IncomeTests
{
    // A signed-up player past the first-run tutorial, started again at main with the saved state setup
    // makes (the server's two manager messages already seen, so none covers the board).
    internal static Session Player(Action<JSONNode> setup, string serverUrl = null)
    {
        // The prefs are copied out before the using block disposes first; the second Session is
        // built from this string, so it starts the way a relaunch would, with the edited state.
        string prefs;
        using (var first = new Session(serverUrl: serverUrl))
        {
            first.SignUp();
            var info = LocalDB.playergameInfoJson;
            // The tutorial index is set before setup runs, so a setup can still change it.
            info["guidIndex"].AsInt = (int)EnumCollection.GuidIndex.BuyElemanSpecials;
            setup(info);
            // The edited node is written back as the stored game-info string before the prefs are
            // read; without this step the relaunch would load the unedited info.
            LocalDB.PlayerGameInfo = info.ToString();
            PlayerPrefs.SetString("MessageArchive1", "seen");
            PlayerPrefs.SetString("MessageArchive2", "seen");
            prefs = first.Prefs;
        }
        var s = new Session(prefs, serverUrl);
        // Waits for the relaunch to reach main, then five more frames so its startup has run
        // before the test acts.
        s.Until(() => s.Scene == "main");
        s.Frames(5);
        return s;
    }

    /// <summary>
    /// tile indexes grideTileState. Any box other than openBox leaves the car closed.
    /// maxDiscoveredLevel only rises, so putting a lower level leaves it unchanged.
    /// </summary>
    internal static void Put(JSONNode info, int tile, int level, string box = "openBox")
    {
        info["grideTileState"][tile]["level"].AsInt = level;
        info["grideTileState"][tile]["box"] = box;
        if (info["maxDiscoveredLevel"].AsInt < level) info["maxDiscoveredLevel"].AsInt = level;
    }

    internal static double Coins => LocalDB.ReturnCurrentPlayerCoin_Double();

    // Presses a button without running a frame, so no income tick mixes into the coins it pays.
    internal static void Press(GameObject button) => button.GetComponent<Button>().onClick.Invoke();
    internal static void Press(string name) => Press(Session.Find(name));

    static GameObject Child(string parent, string name) => Session.Find(parent).transform.Find(name).gameObject;

    // The coins one income tick pays.
    static double Tick(Session s)
    {
        double c = Coins;
        s.Until(() => Coins != c);
        return Coins - c;
    }

    /// <summary>
    /// Counts every Eleman on the board whose box is not open, whatever its box type.
    /// </summary>
    static int ClosedBoxes() => UnityEngine.Object.FindObjectsOfType<Eleman>().Count(e => e.GetBoxType() != EnumCollection.boxType.openBox);

    [Fact]
    public void OpenCarsEarnTheirLevelsCoinsAndDoubleProductionDoublesItWhileItLasts()
    {
        // Tile 0 holds a level-0 car, tile 1 a level-2 car, and tile 2 a level-0 car inside a
        // closed normal box.
        using var s = Player(info => { Put(info, 0, 0); Put(info, 1, 2); Put(info, 2, 0, "normal_0"); });
        // 1 coin from the level-0 car plus 5 from the level-2 car.
        Assert.Equal(1 + 5, Tick(s)); // the closed box earns nothing
        Assert.Equal(Coins.ToString(), Session.TextOf("coinCount")); // the header shows coins and rate
        Assert.Equal("6", Session.TextOf("coinPerSecond"));
        // The test shop's video button starts double production, and closeButton then shuts the
        // shop.
        s.Click("fakeShopButton");
        s.Click("fakeVideoButton");
        s.Click("closeButton");
        // With doubling, each tick pays 2 × 6 = 12.
        Assert.Equal(12, Tick(s));
        Assert.Equal("12", Session.TextOf("coinPerSecond"));
        Assert.Equal(Coins.ToString(), Session.TextOf("coinCount"));
        // The level-2 car's sign shows its 5 coins doubled, so the waited-for text is +10.
        s.Until(() => UnityEngine.Object.FindObjectsOfType<TextMesh>().Any(m => m.text == "+10")); // the car's coin sign

        // Three hours on, the two hours of double time have run out.
        LocalDB.playergameInfoJson["doubleCoinProductionActiveTime"] = DateTime.UtcNow.AddHours(-3).ToString();
        // The start was moved back three hours, which is past the two-hour window, so the rate is
        // 1 + 5 again with no doubling.
        Assert.Equal(6, Tick(s));
        // Tapping tile 2 opens its box, and its level-0 car adds 1 to make 7.
        s.Tap("tile2"); // the opened box's car earns too
        Assert.Equal("7", Session.TextOf("coinPerSecond"));
    }

    [Fact]
    public void TestShopSellsCoinPacksBaseLevelUpsAndDoubleProduction()
    {
        // A single level-2 car, earning 5 coins a second.
        using var s = Player(info => Put(info, 0, 2));
        s.Click("fakeShopButton");
        double c = Coins;
        // Pack 1 pays 43200 seconds of the current rate: 5 × 43200 = 216000 coins.
        Press("buyPack1");
        Press("buyPack1"); // within half a second: ignored
        Assert.Equal(5 * 43200, Coins - c);
        // The count shows only one purchase, because the second press was dropped.
        Assert.Equal("1", Child("buyPack1", "count").GetComponent<Text>().text);

        // The base-level-up product comes from the shop list the in-app shop fetched from the server.
        var list = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "shop.json"));
        // The inAppList is taken from shop.json in the test output folder and stored where the
        // in-app shop keeps the server's list; twelve frames run before the base-level-up button
        // is clicked.
        LocalDB.InAppList = JSON.Parse(list)["inAppList"].ToString();
        s.Frames(12);
        s.Click("fakeBoxBuyButton");
        // After one level-up, normal boxes hold level-1 cars, and the tap button's icon changes to
        // the level-1 box.
        Assert.Equal(1, LocalDB.ReturnBaseElemanInsideNormalBoxes());
        Assert.Equal("1", Child("fakeBoxBuyButton", "count").GetComponent<Text>().text);
        Assert.Equal("box_normal_1", Child("tapButton", "icon").GetComponent<Image>().sprite.name);

        s.Click("fakeVideoButton");
        // Moving the start one hour back uses up one hour of the two-hour window, leaving one
        // hour.
        LocalDB.playergameInfoJson["doubleCoinProductionActiveTime"] = DateTime.UtcNow.AddHours(-1).ToString();
        s.Click("fakeVideoButton"); // the hour used up is not given again
        // The one hour left plus two new hours gives 10800 seconds; the range allows for the
        // seconds that pass during the test.
        Assert.InRange(LocalDB.DoubleProductionRemainTime(), 10790, 10800);
        for (int i = 0; i < 6; i++) s.Click("fakeVideoButton");
        // Six more clicks would make 3 + 12 = 15 hours, but the remaining time is capped at 36000
        // seconds.
        Assert.InRange(LocalDB.DoubleProductionRemainTime(), 35990, 36000); // at most ten hours
    }

    [Fact]
    public void ComingBackPaysBoxesAndCoinsForTheTimeAwayOnce()
    {
        // A single level-2 car, so away income is 5 coins a second.
        using var s = Player(info => Put(info, 0, 2));
        // The game is paused first and only then is LastPauseTime moved back 30 seconds, so the
        // next focus sees 30 seconds away.
        EngineDriver.Pause(true);
        LocalDB.LastPauseTime = DateTime.UtcNow.AddSeconds(-30).ToString();
        int boxes = ClosedBoxes();
        double c = Coins;
        EngineDriver.Focus(true);
        Assert.Equal(3, ClosedBoxes() - boxes); // a box for every ten seconds
        // 30 seconds at 5 coins, with room for one extra second of ticks.
        Assert.InRange(Coins - c, 5 * 30, 5 * 31);
        Assert.False(Session.Active("BGCoinPanel"));

        c = Coins;
        // A second focus with no new pause pays nothing.
        EngineDriver.Focus(true);
        Assert.Equal(c, Coins);
    }

    [Fact]
    public void RelaunchAfterQuittingPaysForTheTimeClosed()
    {
        string prefs;
        using (var s = Player(info => Put(info, 0, 2)))
        {
            // Escape brings up the quit dialog one frame later, and quitButton then asks the
            // engine to quit.
            EngineDriver.KeyDown(KeyCode.Escape);
            s.Frames(1);
            s.Click("quitButton");
            s.Until(() => EngineDriver.QuitRequested);
            // LastPauseTime is moved back after the quit, so the relaunch counts 30 seconds
            // closed.
            LocalDB.LastPauseTime = DateTime.UtcNow.AddSeconds(-30).ToString();
            prefs = s.Prefs;
        }
        // Read before the relaunch, from the state the quitting session left.
        double c = Coins;
        using var again = new Session(prefs);
        again.Until(() => again.Scene == "main");
        again.Frames(5);
        // The count is absolute, so the relaunched board holds exactly the 3 boxes for 30 seconds
        // at one per ten.
        Assert.Equal(3, ClosedBoxes());
        Assert.InRange(Coins - c, 5 * 30, 5 * 32); // and the first income tick
    }

    [Fact]
    public void LevelHelpStepsForwardAndBackAndPaysItsRewardOnce()
    {
        using var s = Player(info => info["levelsMergeCount"][0].AsInt = 4); // level 1
        // The level-1 help opens on its own at start.
        s.Until(() => Session.Active("helpPanel"));
        Assert.True(Session.Active("step0"));
        s.Click("helpNextButton");
        Assert.True(Session.Active("step1") && !Session.Active("step0"));
        s.Click("helpNextButton");
        s.Click("helpPreviousButton");
        Assert.True(Session.Active("step1") && !Session.Active("step2"));
        s.Click("helpPreviousButton"); // back on step 0 the previous button hides
        Assert.True(Session.Active("step0") && !Session.Active("step1") && !Session.Active("helpPreviousButton"));
        s.Click("helpNextButton");
        s.Click("helpNextButton"); // on the last step the next button hides
        Assert.True(Session.Active("step2") && !Session.Active("helpNextButton"));
        // The reward button appears only some time after the last step is reached.
        s.Until(() => Session.Active("helpRewardButton"));
        double c = Coins;
        // Reward and close are pressed with no frame between them, so no income tick enters the
        // 100-coin difference.
        Press("helpRewardButton");
        Press("helpCloseButton");
        Assert.Equal(100, Coins - c);
        Assert.False(Session.Active("helpPanel"));

        s.Click("helpButton");
        // At level 1, only the first help can be replayed and the second stays locked.
        Assert.True(Session.Find("help1Button").GetComponent<Button>().interactable);
        Assert.False(Session.Find("help2Button").GetComponent<Button>().interactable);
        s.Click("help1Button");
        Assert.True(Session.Active("helpPanel"));
        Assert.True(Session.Active("step0") && !Session.Active("step2"));
        Assert.True(Session.Active("helpNextButton") && !Session.Active("helpPreviousButton"));
        s.Click("helpNextButton"); // a help seen to its end can be stepped through again
        Assert.True(Session.Active("step1") && Session.Active("helpPreviousButton"));
        s.Click("helpPreviousButton");
        Assert.True(Session.Active("step0") && !Session.Active("helpPreviousButton"));
        c = Coins;
        // Closing a replayed help pays no second reward.
        Press("helpCloseButton");
        Assert.Equal(c, Coins);
    }

    [Fact]
    public void AchievementListShowsProgressAndClaimingStopsTheSign()
    {
        using var s = Player(info =>
        {
            // Each of the first six levels reaches 200 merges.
            for (int i = 0; i < 6; i++) info["levelsMergeCount"][i].AsInt = 200; // level 6
            info["totalOpenBox"].AsInt = 12;
            // The first two ReachLevel steps are already claimed, so that achievement is working
            // on its third step.
            info["Achivements"]["ReachLevel"][0]["clamed"].AsInt = 1;
            info["Achivements"]["ReachLevel"][1]["clamed"].AsInt = 1;
            Put(info, 0, 2);
        });
        // The sign shows because the open-box achievement can be claimed.
        Assert.True(Session.Active("achievementSign"));
        s.Frames(5);
        // After a few frames the button's scale is below 1; once nothing is left to claim it is
        // exactly 1.
        Assert.True(Session.Find("achievementsButton").transform.localScale.x < 1);

        s.Click("achievementsButton");
        var open = Session.Find("Achivement 0"); // OpenBoxe
        // 12 opened boxes against a first target of 10 is shown capped at 10/10.
        Assert.Equal("10/10", open.transform.Find("progressText").GetComponent<Text>().text);
        Assert.Equal("600", Child("claimButton", "award").GetComponent<Text>().text); // 120 s of 5 coins
        var level = Session.Find("Achivement 6"); // ReachLevel: 7 of the third level's 10
        Assert.Equal("7/10", level.transform.Find("progressText").GetComponent<Text>().text);
        // 7 of 10 is not enough to claim, so the locked button shows.
        Assert.True(level.transform.Find("lockedButton").gameObject.activeSelf);
        Assert.True(level.transform.Find("level1").GetComponent<Toggle>().isOn);

        double c = Coins;
        // Pressed without a frame, so the coin difference is only the award.
        Press(open.transform.Find("claimButton").gameObject);
        Assert.Equal(600, Coins - c);
        // The next target is 50, and the real count of 12 shows.
        Assert.Equal("12/50", open.transform.Find("progressText").GetComponent<Text>().text);
        Assert.False(open.transform.Find("claimButton").gameObject.activeSelf);
        Assert.True(open.transform.Find("level0").GetComponent<Toggle>().isOn);
        Assert.False(Session.Active("achievementSign"));
        Assert.Equal(1, Session.Find("achievementsButton").transform.localScale.x);
    }
}
