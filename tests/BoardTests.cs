// Board play: taps, boxes, merges, moves and swaps, level up and the car shop,
// through the main scene's own handlers (tap button, taps on pieces, drags between tiles, shop rows).
using System.Linq;
using EnumCollection;
using UnityEngine;
using Xunit;

public class BoardTests
{
    // A signed-up player past the tutorial (guide step 8), on the main scene.
    static Session Board()
    {
        // The guide is moved on in place, without a restart, and two frames pass before the test
        // acts.
        var s = new Session();
        s.SignUp();
        GuidClass.GuidAction((int)GuidIndex.BuyElemanSpecials);
        s.Frames(2);
        return s;
    }

    static TileClass Tile(int i) => GrideManager.Instance.grid[i];
    static Eleman On(int i) => Tile(i).eleman;
    /// <summary>
    /// Reads the saved state of tile i as boxType:level; an empty tile reads none:-1.
    /// </summary>
    static string Saved(int i) => LocalDB.ReturnBoxTypeOfThisTile(i) + ":" + LocalDB.playergameInfoJson["grideTileState"][i]["level"].AsInt;
    /// <summary>
    /// Counts every Eleman in the scene, closed boxes and cars alike.
    /// </summary>
    static int Pieces => Object.FindObjectsOfType<Eleman>().Length;

    static bool Empty(int i) => Tile(i).eleman == null;  // a destroyed piece equals null

    // Places a piece as saved state would; its level counts as seen, so no new-car panel.
    static void Put(int i, int level, boxType box)
    {
        if (level > LocalDB.MaxDiscoveredElemanLevel()) Edit(j => j["maxDiscoveredLevel"].AsInt = level);
        var pos = Tile(i).transform.position;
        pos.z -= 0.1f;
        BoxSpawner.Instance.SpawnThisElemanDirect_InPos(Tile(i), level, pos, false, box);
    }

    static void Fill()
    {
        // Spawns a normal box on each free tile until ReturnFreeTile gives null, so the board ends
        // full.
        for (TileClass t; (t = GrideManager.Instance.ReturnFreeTile()) != null;) BoxSpawner.Instance.Spawn_normal_Box(t, false);
    }

    static void Edit(System.Action<SimpleJSON.JSONNode> change)
    {
        change(LocalDB.playergameInfoJson);
        // The whole JSON is written back after the change, so the saved game info holds the edit.
        LocalDB.PlayerGameInfo = LocalDB.playergameInfoJson.ToString();
    }

    // Gaps of three frames keep manual taps apart (GameManager ignores taps within 0.1 s).
    static void TapButton(Session s, int times)
    {
        for (int i = 0; i < times; i++) { s.Click("tapButton"); s.Frames(2); }
    }

    [Fact]
    public void TapsPastTenDropABoxThenComeByThemselvesButNotOnAFullBoard()
    {
        using var s = new Session();
        s.SignUp();
        GuidClass.GuidAction((int)GuidIndex.TapCountGuid);
        s.Frames(2);
        TapButton(s, 10);
        // Ten taps only count; the eleventh drops a normal_0 box at level 0, resets the count to
        // 0, raises the total to 11 and ends the tap guide step.
        Assert.Equal(10, LocalDB.ReturnTapCount());
        Assert.Equal(0, Pieces);
        s.Click("tapButton");
        Assert.Equal(0, LocalDB.ReturnTapCount());
        var box = Object.FindObjectsOfType<Eleman>().Single();
        Assert.Equal(boxType.normal_0, box.GetBoxType());
        Assert.Equal("box_normal_0", box.spriteRenderer.sprite.name);
        Assert.Equal("normal_0:0", Saved(box.myTileClass.GetIndex()));
        Assert.Equal(11, LocalDB.RetuenTotalTapCount());
        Assert.Equal((int)GuidIndex.TapCountGuidFinish, LocalDB.ReturnGuidIndex());

        // 80 frames of 0.25 s are 20 s, about 20 automatic taps: the eleventh of them drops a
        // second box, and the total tap count stays 11 because these taps are not added to it.
        s.Frames(80, 0.25f);  // from step 5 a tap a second, untouched
        Assert.Equal(2, Pieces);
        Assert.Equal(11, LocalDB.RetuenTotalTapCount());

        Fill();
        // With no free tile, neither manual nor automatic taps drop a piece or change the tap
        // count.
        int full = Pieces, count = LocalDB.ReturnTapCount();
        TapButton(s, 12);
        s.Frames(80, 0.25f);
        Assert.Equal(full, Pieces);
        Assert.Equal(count, LocalDB.ReturnTapCount());
    }

    [Fact]
    public void TappingAClosedBoxOpensItsCar()
    {
        using var s = Board();
        Edit(j => j["baseElemansLevel"].AsInt = 2);
        Put(0, 2, boxType.normal_2);
        Put(1, 4, boxType.award);
        Put(2, 2, boxType.normal_2);

        s.Tap("tile0");
        Assert.Equal(boxType.openBox, On(0).GetBoxType());
        Assert.Equal(2, On(0).GetLevel());
        Assert.Equal("car_2", On(0).spriteRenderer.sprite.name);
        Assert.Equal("openBox:2", Saved(0));
        Assert.Equal(1, LocalDB.RetuenOpenBox());
        // Opening the level-2 box counts one opened box and sets the income to 5 coins a second.
        Assert.Equal(5, LocalDB.ReturnCoinPerSecound_Double());

        s.Tap("tile1");
        Assert.Equal("openBox:4", Saved(1));
        Assert.Equal("car_4", On(1).spriteRenderer.sprite.name);
        // The award box opens to its level-4 car and is counted apart, leaving the open-box count
        // at 1.
        Assert.Equal(1, LocalDB.RetuenAwardOpenedBox());
        Assert.Equal(1, LocalDB.RetuenOpenBox());

        s.Tap("tile0");  // an open car stays as it is
        Assert.Equal(1, LocalDB.RetuenOpenBox());

        // With the settings panel open, the tap on tile 2 is ignored, so the box stays closed.
        s.Click("settingsButton");  // not while a panel is open
        s.Tap("tile2");
        Assert.Equal(boxType.normal_2, On(2).GetBoxType());
    }

    [Fact]
    public void BoughtOddsMakeRandomBoxesOnlyFromLevelThree()
    {
        using var s = Board();
        void Level(int level) => Edit(j =>
        {
            // Each of the first three levels gets its full merge target or nothing, so the player
            // level equals the argument; the odds are set to 100, the best seen car to 7 and the
            // bought odds item to level 1.
            for (int i = 0; i < 3; i++) j["levelsMergeCount"][i].AsInt = i < level ? LocalDB.ReturnLevelTarget(i) : 0;
            j["maxDiscoveredLevel"].AsInt = 7;
            j["randomBoxProbability"].AsInt = 100;
            j["inAppList"][1]["level"].AsInt = 1;
        });
        Level(2);
        TapButton(s, 11);
        var normal = Object.FindObjectsOfType<Eleman>().Single();
        // At level 2 even full odds still give a plain normal_0 box.
        Assert.Equal(boxType.normal_0, normal.GetBoxType());

        Level(3);
        Assert.Equal("3", LocalDB.playerLevel);
        TapButton(s, 11);
        var random = Object.FindObjectsOfType<Eleman>().Single(e => e != normal);
        Assert.Equal(boxType.award, random.GetBoxType());
        Assert.InRange(random.GetLevel(), 0, 4);  // up to the best seen car less three
    }

    [Fact]
    public void DraggingACarOntoAnEqualCarMergesThem()
    {
        using var s = Board();
        Put(0, 0, boxType.openBox);
        Put(1, 0, boxType.openBox);
        s.Drag("tile0", "tile1");
        // The dragged piece is removed and the target becomes the next level, counted as a level-0
        // merge and as a newly discovered car, which opens the new-car panel.
        Assert.True(Empty(0));
        Assert.Equal("none:-1", Saved(0));
        Assert.Equal("openBox:1", Saved(1));
        Assert.Equal(1, On(1).GetLevel());
        Assert.Equal(1, Pieces);
        Assert.Equal(1, LocalDB.ReturnTotalMergeCount());
        Assert.Equal(1, LocalDB.ReturnPlayerMerge(0));
        Assert.Equal(1, LocalDB.MaxDiscoveredElemanLevel());
        Assert.True(Session.Active("NewElemanDiscovered"));
        Assert.Equal("car_1", Session.Find("newCarImage").GetComponent<UnityEngine.UI.Image>().sprite.name);
        s.Click("closeButton");

        Put(2, 0, boxType.openBox);
        Put(3, 0, boxType.openBox);
        s.Drag("tile3", "tile2");
        Assert.Equal("openBox:1", Saved(2));
        Assert.True(Empty(3));
        Assert.Equal(2, LocalDB.ReturnTotalMergeCount());
        // A second merge to level 1 counts, but level 1 is already discovered, so no panel opens.
        Assert.False(Session.Active("NewElemanDiscovered"));

        Put(3, 0, boxType.normal_0);  // a closed box of the same level is no partner
        Put(4, 0, boxType.openBox);
        // An open car dropped on a closed box of its level trades places with it instead of
        // merging.
        s.Drag("tile4", "tile3");
        Assert.Equal("normal_0:0", Saved(4));
        Assert.Equal("openBox:0", Saved(3));
        Assert.Equal(2, LocalDB.ReturnTotalMergeCount());
    }

    [Fact]
    public void TheBestCarsDoNotMergeFurther()
    {
        using var s = Board();
        Put(0, 37, boxType.openBox);
        Put(1, 37, boxType.openBox);
        s.Drag("tile0", "tile1");
        Assert.Equal("openBox:37", Saved(0));
        Assert.Equal("openBox:37", Saved(1));
        Assert.Equal(0, LocalDB.ReturnTotalMergeCount());
    }

    [Fact]
    public void DraggingMovesToAFreeTileAndSwapsWithAnotherPiece()
    {
        using var s = Board();
        Put(0, 2, boxType.openBox);
        Put(1, 3, boxType.openBox);
        s.Drag("tile0", "tile4");
        Assert.True(Empty(0));
        Assert.Equal("none:-1", Saved(0));
        Assert.Equal("openBox:2", Saved(4));

        // Dropping on a piece of another level swaps the two; no merge is counted.
        s.Drag("tile4", "tile1");
        Assert.Equal("openBox:3", Saved(4));
        Assert.Equal("openBox:2", Saved(1));
        Assert.Equal(2, Pieces);
        s.Frames(10);  // the other piece travels to the tile left free
        // Compared as Vector2 so the pieces' z offset from their tiles is ignored.
        Assert.Equal((Vector2)Tile(4).transform.position, (Vector2)On(4).transform.position);
        Assert.Equal(0, LocalDB.ReturnTotalMergeCount());
    }

    [Fact]
    public void EnoughMergesRaiseTheLevelGrowTheBoardAndStartTheLevelsHelp()
    {
        using var s = Board();
        // Three level-0 merges are already recorded, so this one merge reaches level 1, which
        // opens tile 6, shows the level-up panel and leaves tile 7 closed.
        Edit(j => { j["levelsMergeCount"][0].AsInt = 3; j["maxDiscoveredLevel"].AsInt = 1; });
        Put(0, 0, boxType.openBox);
        Put(1, 0, boxType.openBox);
        Assert.True(Tile(5).gameObject.activeSelf);
        Assert.False(Tile(6).gameObject.activeSelf);
        s.Frames(21, 0.5f);

        s.Drag("tile0", "tile1");
        Assert.Equal("1", LocalDB.playerLevel);
        Assert.True(Tile(6).gameObject.activeSelf);
        Assert.False(Tile(7).gameObject.activeSelf);
        Assert.True(Session.Active("levelUp"));
        var help = Session.Find("help1").transform.Find("helpPanel").gameObject;
        Assert.False(help.activeSelf);

        s.Click("closeButton");
        // Closing the level-up panel marks HelpStep1 active in PlayerPrefs, and its help panel
        // shows within 25 frames.
        Assert.Equal("Active", PlayerPrefs.GetString("HelpStep1"));
        s.Frames(25);
        Assert.True(help.activeSelf);
    }

    static UnityEngine.UI.Text Price(int level) => Session.Find("carRow" + level).transform.Find("price").GetComponent<UnityEngine.UI.Text>();

    static void Buy(Session s, int level)
    {
        // Invokes the row's own buy button directly, since every row has a child of that name.
        Session.Find("carRow" + level).transform.Find("buyButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        s.Frames(1);
    }

    [Fact]
    public void TheCarShopSellsACarForItsPriceOntoAFreeTile()
    {
        using var s = Board();
        Edit(j => { j["playerTotalCoin"].AsDouble = 100; j["maxDiscoveredLevel"].AsInt = 5; });
        s.Click("carShopButton");
        Assert.True(Session.Active("CarShopPanel"));
        Assert.Equal(LocalDB.ReturnShopListLength(), Session.Find("carList").transform.childCount);
        Assert.Equal("100", Price(0).text);
        Assert.Equal("52", Price(1).text);
        Assert.Equal("car_1", Session.Find("carRow1").transform.Find("icon").GetComponent<UnityEngine.UI.Image>().sprite.name);

        Buy(s, 1);
        // 52 is paid from 100, leaving 48, and the car arrives as a shopping box on a free tile.
        Assert.Equal(48, LocalDB.ReturnCurrentPlayerCoin_Double());
        var box = Object.FindObjectsOfType<Eleman>().Single();
        Assert.Equal("box_shopping", box.spriteRenderer.sprite.name);
        Assert.Equal("shopping:1", Saved(box.myTileClass.GetIndex()));
        Assert.Equal(1, LocalDB.RetuenTotalShopping());
        // Each purchase raises that car's price: 52 becomes 62.40, 1.2 times as much.
        Assert.Equal("62.40", Price(1).text);

        Buy(s, 1);  // 62.40 is more than 48
        Assert.Equal(48, LocalDB.ReturnCurrentPlayerCoin_Double());
        Assert.Equal(1, Pieces);

        s.Click("closeButton");
        s.Tap(box.myTileClass.name);
        // Tapping the shopping box opens it to its level-1 car.
        Assert.Equal("openBox:1", Saved(box.myTileClass.GetIndex()));

        Fill();
        s.Click("carShopButton");
        Buy(s, 0);
        // Car 0 was priced 100, more than 48, yet with a full board the message shown is the one
        // about space, and nothing is charged.
        Assert.True(Session.Active("NotEnoghSpace"));
        Assert.Equal(48, LocalDB.ReturnCurrentPlayerCoin_Double());
    }

    [Fact]
    public void ANewCarMarksTheShopButtonUntilTheShopOpens()
    {
        using var s = Board();
        Edit(j => { j["levelsMergeCount"][0].AsInt = 4; j["levelsMergeCount"][1].AsInt = 10; });
        Put(0, 5, boxType.openBox);
        Put(1, 5, boxType.openBox);
        // Merging two level-5 cars finds level 6, which marks the shop button until the shop is
        // opened.
        Assert.False(Session.Active("newMark"));
        s.Drag("tile0", "tile1");
        Assert.True(Session.Active("NewElemanDiscovered"));
        Assert.True(Session.Active("newMark"));
        s.Click("closeButton");
        s.Click("carShopButton");
        Assert.False(Session.Active("newMark"));
        Assert.True(Session.Active("CarShopPanel"));
    }
}
