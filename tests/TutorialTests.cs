// The first-run tutorial: GuidClass steps 0-8, each moved on by the game's own calls as a
// new player plays them (guide button, box taps, a merge, taps, coins, the car shop, a purchase).
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests
{
    static int Step => LocalDB.ReturnGuidIndex();

    [Fact]
    public void TheTutorialWalksANewPlayerFromStepZeroToEight()
    {
        using var s = new Session();
        s.SignUp();
        Assert.Equal(0, Step);
        Assert.True(Session.Active("guide0"));
        Assert.False(Session.Active("tapButton"));
        Assert.False(Session.Active("carShopButton"));

        s.Click("guideNextButton");
        Assert.Equal(1, Step);
        Assert.True(Session.Active("guide1"));
        Assert.NotNull(GrideManager.Instance.grid[0].eleman);

        s.Tap("tile0");
        Assert.Equal(2, Step);
        Assert.NotNull(GrideManager.Instance.grid[1].eleman);
        s.Tap("tile1");
        Assert.Equal(3, Step);
        Assert.True(Session.Active("guide3"));

        s.Drag("tile0", "tile1");
        Assert.Equal(4, Step);
        Assert.True(Session.Active("guide4"));
        Assert.False(Session.Active("NewElemanDiscovered"));  // no new-car panel before step 5
        Assert.True(Session.Active("tapButton"));

        for (int i = 0; i < 11; i++) { s.Click("tapButton"); s.Frames(2); }
        Assert.Equal(5, Step);
        Assert.False(Session.Active("guide4"));
        Assert.True(Session.Active("coinIcon"));

        LocalDB.AddToPlayerTotalCoin(60);  // enough for the cheapest car past the first
        s.Until(() => Step == 6);
        Assert.True(Session.Active("guide5"));
        Assert.True(Session.Active("carShopButton"));
        Assert.Equal(0, Time.timeScale);

        s.Click("carShopButton");
        Assert.Equal(7, Step);
        Assert.True(Session.Active("CarShopPanel"));
        Assert.True(Session.Active("guide6"));

        Session.Find("carRow1").transform.Find("buyButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        s.Frames(2);
        Assert.Equal(8, Step);
        Assert.Equal(1, Time.timeScale);
        Assert.False(Session.Active("guide6"));
        Assert.True(Session.Active("achievementsButton"));
        Assert.Contains(Object.FindObjectsOfType<Eleman>(), e => e.GetBoxType() == EnumCollection.boxType.shopping);
    }
}
