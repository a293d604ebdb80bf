// The online screens (leaderboard, groups, group help, in-app shop, manager message, reset), the server
// calls no screen uses yet, and the client's error paths, against the server stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Runs the online screens and server calls against a local game server. Other registers extra
/// players over plain HTTP and posts their game info so they appear in leaderboards and groups.
/// Ready signs a Session up, stores and reparses the edited game info, then reloads scene 1 so main
/// is built from it. Tests that seed the server's data files use OwnServer, a server on a free port
/// with a fresh temp folder, and stop it in finally. Call runs a ServerCommunications coroutine
/// until its callback fires, and Paid reports a store receipt straight to the game's Purchaser.
/// </summary>
public class OnlineTests
{
    /// <summary>
    /// One client shared by every helper call.
    /// </summary>
    static readonly HttpClient Http = new HttpClient();

    // Another player, driven by plain HTTP calls to the server stand-in.
    static JsonNode Post(string what, string device, params (string, string)[] fields) => PostTo(Session.Server.Url, what, device, fields);

    /// <summary>
    /// Posts a form to api/what/device and blocks on .Result; the body is parsed as JSON, so a
    /// non-JSON answer throws here.
    /// </summary>
    static JsonNode PostTo(string api, string what, string device, params (string, string)[] fields)
    {
        var form = new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2)));
        var answer = Http.PostAsync(api + "/" + what + "/" + device, form).Result;
        return JsonNode.Parse(answer.Content.ReadAsStringAsync().Result);
    }

    /// <summary>
    /// Registers a fresh device under the nickname, then saves empty game info with the given coin
    /// total, so the player ranks on coins; the device and token let the test post as that player.
    /// </summary>
    static (string device, string token) Other(string nickname, double coin)
    {
        string device = Guid.NewGuid().ToString("N");
        string token = (string)Post("register", device, ("nickname", nickname))["content"]["token"];
        Post("setPlayerGameInfo", device, ("token", token), ("game_info", "{}"), ("coin", coin.ToString()), ("top_of_element", "3"));
        return (device, token);
    }

    // A signed-up player past the tutorial, with its saved game info edited, back at main.
    static Session Ready(string nickname, Action<JSONNode> edit = null, string serverUrl = null)
    {
        var s = new Session(serverUrl: serverUrl);
        s.SignUp(nickname);
        // The guid index, the edited info and its reparse all happen before scene 1 loads, so main
        // starts from the edited state.
        LocalDB.SetGuidIndex((int)EnumCollection.GuidIndex.BuyElemanSpecials);
        edit?.Invoke(LocalDB.playergameInfoJson);
        LocalDB.PlayerGameInfo = LocalDB.playergameInfoJson.ToString();
        LocalDB.CatchPlayerGameInfo(LocalDB.PlayerGameInfo);
        SceneManager.LoadScene(1);
        s.Frames(5);
        return s;
    }

    // A server stand-in of the test's own, reading its files from an empty folder.
    static GameServer.Server OwnServer(out string data)
    {
        // A unique folder under the temp path, so each server starts with no data files.
        data = Path.Combine(Path.GetTempPath(), Unique("server-"));
        Directory.CreateDirectory(data);
        // Port 0 lets the server take a free port, and its Url is then passed to Sessions.
        var server = new GameServer.Server(0, data);
        server.Start();
        return server;
    }

    static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 6);

    [Fact]
    public void LeaderboardShowsTopScoresMarksOwnRowAndAGapAfterTheTenth()
    {
        // Eleven players, each with over a billion coins, rank above this player and push it past
        // the tenth row.
        for (int i = 0; i < 11; i++) Other(Unique("Top"), 1e9 + i);
        string me = Unique("Me");
        using var s = Ready(me);
        s.Click("groupsButton");
        // 12 rows: the ten top scores, the gap row, then the player's own row.
        s.Until(() => Session.Active("scoreList") && Session.Find("scoreList").transform.childCount == 12);
        var rows = Session.Find("scoreList").transform;
        var marked = (Color)new Color32(255, 220, 90, 255);
        Assert.Equal("gap(Clone)", rows.GetChild(10).name);
        var mine = rows.GetChild(11).GetComponent<TopScoreMember>();
        Assert.Equal(me, mine.nickname.GetComponent<Text>().text);
        Assert.Equal(marked, mine.background.color);
        // The first row does not carry the own-row colour.
        Assert.NotEqual(marked, rows.GetChild(0).GetComponent<Image>().color);
        Assert.Equal("1", rows.GetChild(0).GetComponent<TopScoreMember>().orderNumber.text);
    }

    // The message's text, its lines (a few words each) joined.
    static string Message() => Session.Active("massagePanel") ? Session.TextOf("massage(Clone)").Replace('\n', ' ').Trim() : null;

    /// <summary>
    /// Looks up the localized text for a key, so messages are compared in whatever language is
    /// active.
    /// </summary>
    static string Describe(EnumCollection.GameText t) => Localization.Instance.ReturnDescription(t);

    [Fact]
    public void GroupsSearchJoinCreateAndLeaveWithTheirErrorPaths()
    {
        // Another player creates the group first, so the name is already taken when this player
        // searches or creates.
        var (device, token) = Other(Unique("Lead"), 10);
        string taken = Unique("Club");
        Post("createGroup", device, ("token", token), ("name", taken), ("icon_id", "2"));
        using var s = Ready(Unique("Joiner"));
        s.Click("groupsButton");
        s.Until(() => Session.Active("leaderboard"));
        // Not in a group: the server's "Group not found." shows the search panel, not an error.
        s.Toggle("myGroupTab", true);
        s.Until(() => Session.Active("searchCreatePanel"));
        Assert.Null(Message());

        s.Type("groupSearchField", taken);
        s.Click("searchGroupButton");
        // The full unique name matches exactly one row.
        s.Until(() => Session.Active("groupRow(Clone)") && Session.Find("groupList").transform.childCount == 1);
        s.Click("joinButton");
        s.Until(() => Session.Active("myGroupPanel"));
        Assert.Equal(taken, LocalDB.myGroupName);
        // Two members: the creator and this player.
        Assert.Equal("2", Session.TextOf("memberCount"));
        Assert.True(Session.Active("groupIcon"));

        s.Click("leaveGroupButton");
        s.Until(() => Session.Active("searchCreatePanel"));
        Assert.Equal("", LocalDB.myGroupName);
        Assert.False(Session.Active("groupIcon"));

        // Creating a group under the taken name must fail with NameRepetitive and stay on the
        // search panel.
        s.Type("groupNameField", taken);
        s.Click("createGroupButton");
        s.Until(() => Message() != null);
        Assert.Equal(Describe(EnumCollection.GameText.NameRepetitive), Message());
        Assert.True(Session.Active("searchCreatePanel"));
        s.Click("massageCloseButton");

        string mine = Unique("Mine");
        s.Type("groupNameField", mine);
        s.Toggle("groupIcon3", true);
        s.Click("createGroupButton");
        s.Until(() => Session.Active("myGroupPanel"));
        Assert.Equal(mine, Session.TextOf("groupName"));
        Assert.Equal("1", Session.TextOf("memberCount"));
        // Toggling groupIcon3 stores icon index 3.
        Assert.Equal(3, LocalDB.myGroupIconIndex);
        s.Click("leaveGroupButton");
        s.Until(() => Session.Active("searchCreatePanel"));
        // Leaving clears the stored group id as well as the name.
        Assert.Equal("", LocalDB.myGroupId);
    }

    [Fact]
    public void GroupHelpAskAcceptAndReceive()
    {
        string helper = Unique("Helper"), group = Unique("Help");
        var (device, token) = Other(helper, 10);
        Post("createGroup", device, ("token", token), ("name", group));
        string groupId = Post("getMyGroupsInfo", device, ("token", token))["content"][0]["id"].ToString();
        // The helper asks the group for a level-2 car.
        Post("requestHelp", device, ("token", token), ("element_id", "2"), ("id", groupId));
        // The asker has maxDiscoveredLevel 6 and an open level-2 car on tile 3, so it can give the
        // car asked for.
        using var s = Ready(Unique("Asker"), j =>
        {
            j["maxDiscoveredLevel"].AsInt = 6;
            j["grideTileState"][3]["level"].AsInt = 2;
            j["grideTileState"][3]["box"] = "openBox";
        });
        Assert.NotNull(GrideManager.Instance.IsThereThisElemanOnTable(2));
        // The join goes through HTTP with this device's id and token, bypassing the client, so the
        // local group name is set here by hand.
        Post("joinGroup", SystemInfo.deviceUniqueIdentifier, ("token", LocalDB.Token), ("id", groupId));
        LocalDB.myGroupName = group;
        s.Click("groupsButton");
        // Finds the one GroupPlayer showing a help button; SingleOrDefault throws if more than one
        // does.
        Func<GroupPlayer> asking = () => UnityEngine.Object.FindObjectsOfType<GroupPlayer>().SingleOrDefault(p => p.helpButton.activeSelf);
        s.Until(() => Session.Active("helpRequest") && asking() != null);

        // Give the helper the car it asked for: it leaves the board.
        asking().helpButton.GetComponent<Button>().onClick.Invoke();
        s.Frames(1);
        // Polls the server until the helper's request is marked Accepted.
        s.Until(() => (string)Post("getMyGroupsInfo", device, ("token", token))["content"][0]["requests"][0]["status"] == "Accepted");
        Assert.Null(GrideManager.Instance.IsThereThisElemanOnTable(2));
        // Tile 3 is emptied and stored as level -1.
        Assert.Equal(-1, LocalDB.playergameInfoJson["grideTileState"][3]["level"].AsInt);

        // Ask the group for a car (level 3 picked from the list), then the helper gives it.
        s.Click("requestCarButton");
        // The car list holds three entries, and its first child is the level-3 car.
        Assert.Equal(3, Session.Find("requestCarList").transform.childCount);
        Session.Find("requestCarList").transform.GetChild(0).GetComponent<Button>().onClick.Invoke();
        s.Click("sendHelpRequestButton");
        s.Until(() => Session.Active("helpPending"));
        Assert.Equal("car_3", Session.Find("pendingCar").GetComponent<Image>().sprite.name);
        // The helper finds the asker's pending request and accepts it by id.
        var mine = Post("getMyGroupsInfo", device, ("token", token))["content"][0]["requests"].AsArray().First(r => (string)r["status"] == "Pending");
        Post("acceptHelp", device, ("token", token), ("id", mine["id"].ToString()));

        // Closing and reopening the groups panel loads the request's new state.
        s.Click("closeButton");
        s.Click("groupsButton");
        s.Until(() => Session.Active("helpAccepted"));
        Assert.Equal(helper, Session.TextOf("acceptedBy"));
        s.Click("receiveCarButton");
        s.Until(() => Session.Active("helpRequest") && GrideManager.Instance.IsThereThisElemanOnTable(3) != null);
        var tile = GrideManager.Instance.IsThereThisElemanOnTable(3).GetIndex();
        // The received car is placed in a tile whose box type is shopping, and the earlier gift
        // counts once in totalHelpOthers.
        Assert.Equal("shopping", LocalDB.ReturnBoxTypeOfThisTile(tile));
        Assert.Equal(1, LocalDB.playergameInfoJson["totalHelpOthers"].AsInt);
    }

    static InAppButton[] ShopRows()
    {
        // Returns the rows' InAppButton components in their order in the list.
        var list = Session.Find("inAppList").transform;
        return Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).GetComponent<InAppButton>()).ToArray();
    }

    // The store stand-in never pays: the test reports a paid purchase to the game's own Purchaser.
    static void Paid(string id) =>
        Purchaser.Instance.ProcessPurchase(new PurchaseEventArgs(new Product(new ProductDefinition(id, id, default), new ProductMetadata(""), true)));

    [Fact]
    public void InAppShopListsTheServersItemsDeclinesBuyingAndAppliesAPaidPurchase()
    {
        // The first three levels are fully merged and a level-4 car is open on tile 0, so income
        // is above zero.
        using var s = Ready(Unique("Buyer"), j =>
        {
            for (int i = 0; i < 3; i++) j["levelsMergeCount"][i].AsInt = LocalDB.confige_LevelMergeCount[i];
            j["maxDiscoveredLevel"].AsInt = 6;
            j["grideTileState"][0]["level"].AsInt = 4;
            j["grideTileState"][0]["box"] = "openBox";
        });
        s.Click("iapButton");
        // Waits until all seven rows from the server are listed.
        s.Until(() => Session.Active("inAppList") && ShopRows().Length == 7);
        Assert.Equal(new[] { "0.99 $", "1.99 $", "1.99 $", "0.99 $", "1.99 $", "3.99 $", "5.99 $" }, ShopRows().Select(r => r.priceInMarket.text));

        // The store stand-in declines every purchase: Oops.
        ShopRows()[6].buyButton.onClick.Invoke();
        s.Until(() => Message() != null);
        Assert.Equal(Describe(EnumCollection.GameText.Oops), Message());
        // After the decline the buttons can be pressed again.
        Assert.True(ShopRows()[0].buyButton.interactable);

        // A paid coin pack adds the pack's seconds of income; any purchase removes the ads.
        double cps = LocalDB.ReturnCoinPerSecound_Double(), coins = LocalDB.ReturnCurrentPlayerCoin_Double();
        Assert.True(cps > 0);
        Paid("coin_pack_2");
        // Coin pack 2 pays 108000 seconds of the current rate.
        Assert.Equal(coins + cps * 108000, LocalDB.ReturnCurrentPlayerCoin_Double());
        // A paid random-box pack raises the box chance and the list offers its next level.
        Paid("random_box_1");
        // One random-box pack sets the box probability to 1.
        Assert.Equal(1, LocalDB.ReturnRandomBoxProbability());
        s.Frames(5);
        Assert.Equal(1, LocalDB.RetuenRemoveAdsState());
        // The list is rebuilt with six rows and a new first price of 2.99 $.
        Assert.Equal(new[] { "2.99 $", "1.99 $", "0.99 $", "1.99 $", "3.99 $", "5.99 $" }, ShopRows().Select(r => r.priceInMarket.text));
    }

    [Fact]
    public void ManagerMessagesShowTextImageAndVideoOpenTheirLinksAndAreMarkedWatched()
    {
        // id is used for both id and created_at; the version defaults to 1.0 on Android.
        string Msg(int id, string type, string link, string version = "1.0") =>
            $"{{\"id\":{id},\"created_at\":{id},\"version\":{{\"app_version\":\"{version}\",\"os\":\"Android\"}},\"type\":\"{type}\",\"message\":\"Note {id}\",\"link\":\"{link}\"}}";
        // A server of its own, so messages.json belongs to this test alone.
        var server = OwnServer(out string data);
        // Four messages: text, image, video, and a text message for app version 0.9.
        File.WriteAllText(Path.Combine(data, "messages.json"), "[" + string.Join(",", Msg(1, "Only Text", "/ads/1"),
            Msg(2, "Image", "/media/pic.png"), Msg(3, "Video", "/media/film.mp4"), Msg(4, "Only Text", "/ads/1", "0.9")) + "]");
        var output = new List<string>();
        // Captures engine output lines such as OpenURL and PlayFullScreenMovie.
        EngineDriver.Output = output.Add;
        try
        {
            using var s = Ready(Unique("Reader"), serverUrl: server.Url);
            // Marks the shown message watched, checks the panel closes, reloads main and waits for
            // the next message's panel.
            void Next(string panel)
            {
                s.Click("messageWatchedButton");
                Assert.False(Session.Active("ManagerMessagePanel"));
                SceneManager.LoadScene(1);
                s.Until(() => Session.Active(panel));
            }
            s.Until(() => Session.Active("messageTextPanel"));
            Assert.StartsWith("Note 1", Session.TextOf("messageText"));
            Assert.False(Session.Active("messageImagePanel") || Session.Active("messageVideoPanel"));
            s.Click("openLinkButton");
            // The link is resolved against the server root: the Url with /api replaced by the
            // link's path.
            Assert.Contains("OpenURL " + server.Url.Replace("/api", "/ads/1"), output);

            Next("messageImagePanel");
            // Watching message 1 saved its archive key.
            Assert.True(PlayerPrefs.HasKey("MessageArchive1"));
            s.Until(() => !Session.Active("imageLoading"));
            Assert.NotNull(Session.Find("image").GetComponent<Image>().sprite);

            Next("messageVideoPanel");
            s.Click("playVideoButton");
            Assert.Contains("PlayFullScreenMovie " + server.Url.Replace("/api", "/media/film.mp4"), output);

            // Every message watched; the one for another version is never shown.
            s.Click("messageWatchedButton");
            SceneManager.LoadScene(1);
            // Waits one second of real time, giving a fourth panel the chance to show.
            var until = DateTime.UtcNow.AddSeconds(1);
            s.Until(() => DateTime.UtcNow > until);
            Assert.False(Session.Active("ManagerMessagePanel"));
            // The third message's key is saved, and the version-0.9 message never showed.
            Assert.True(PlayerPrefs.HasKey("MessageArchive3"));
        }
        finally
        {
            // Removes the output hook even when an assert fails.
            EngineDriver.Output = null;
            server.Stop();
        }
    }

    [Fact]
    public void ResetGameResetsTheServerAndTheLocalGameUploadsItAndReloadsMain()
    {
        using var s = Ready(Unique("Restart"), j =>
        {
            // 5000 coins and an open level-3 car on tile 2, so the reset has visible state to
            // clear.
            j["playerTotalCoin"].AsDouble = 5000;
            j["grideTileState"][2]["level"].AsInt = 3;
            j["grideTileState"][2]["box"] = "openBox";
        });
        LocalDB.myGroupName = "Old";
        // A reference to the current Board; after the reload the destroyed object compares equal
        // to null.
        var board = Session.Find("Board");
        s.Click("settingsButton");
        s.Click("resetGameMenuButton");
        string url = LocalDB.UrlBody;
        LocalDB.UrlBody = "http://127.0.0.1:1/api";  // down: the reset fails, the game goes on
        s.Click("resetGameButton");
        s.Until(() => Message() != null);
        s.Frames(5);
        // After the failed reset, time runs at normal speed again.
        Assert.Equal(1f, Time.timeScale, 3);
        // At least 5000, because income keeps running while nothing was reset.
        Assert.True(LocalDB.ReturnCurrentPlayerCoin_Double() >= 5000);
        LocalDB.UrlBody = url;
        s.Click("resetGameButton");
        // The old Board is gone and a new one is active, so main has reloaded.
        s.Until(() => board == null && Session.Active("Board"));
        Assert.Equal(1f, Time.timeScale, 3);
        Assert.Equal(0, LocalDB.ReturnCurrentPlayerCoin_Double());
        Assert.Equal(-1, LocalDB.playergameInfoJson["grideTileState"][2]["level"].AsInt);
        // The guid index is back to 0.
        Assert.Equal(0, LocalDB.ReturnGuidIndex());
        Assert.Equal("", LocalDB.myGroupName);
        // The server's saved game info has 0 coins, so the reset state was uploaded.
        var info = Post("getPlayerGameInfo", SystemInfo.deviceUniqueIdentifier, ("token", LocalDB.Token))["content"]["game_info"];
        Assert.Equal(0, (double)info["playerTotalCoin"]);
    }

    static T Call<T>(Session s, Func<Action<T>, System.Collections.IEnumerator> call)
    {
        // Starts the coroutine with a callback that stores the value and sets done, runs frames
        // until done, then returns the stored value.
        T result = default;
        bool done = false;
        ServerCommunications.Instanse.StartCoroutine(call(v => { result = v; done = true; }));
        s.Until(() => done);
        return result;
    }

    [Fact]
    public void ServerCallsNoScreenUsesYetReachTheServerAndReturnItsAnswer()
    {
        var server = OwnServer(out string data);
        try
        {
            using var s = new Session(serverUrl: server.Url);
            s.SignUp(Unique("Caller"));
            var sc = ServerCommunications.Instanse;

            // The game config comes from the test output's Data folder; the first merge count is
            // changed to 7 and saved as this server's config.json.
            var config = JSON.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "gameConfig.json")));
            config["gameConfig"]["levelsMergeCount"][0].AsInt = 7;
            File.WriteAllText(Path.Combine(data, "config.json"), config["gameConfig"].ToString());
            // The answer must match the stored GameConfige, and the parsed merge count must become
            // 7.
            string answer = Call<string>(s, r => sc.GetGameConfig(r, false));
            Assert.Equal(LocalDB.GameConfige, answer);
            Assert.Equal(7, LocalDB.confige_LevelMergeCount[0]);

            // At the server's starting version no update is reported; raising AppVersion to 2 with
            // a link and force flag makes the check return true and store both.
            Assert.False(Call<bool>(s, r => sc.CallCkeckAppVersion(r, false)));
            (server.AppVersion, server.AppLink, server.ForceUpdate) = (2, "http://127.0.0.1/new", 1);
            Assert.True(Call<bool>(s, r => sc.CallCkeckAppVersion(r, false)));
            Assert.Equal(("http://127.0.0.1/new", 1), (LocalDB.NewAppVersioURL, LocalDB.ForceUpdate));

            // A saved buy is listed as the first item in the player's shop list.
            Assert.True(Call<bool>(s, r => sc.SaveBuyItem(r, "coin_pack_1", false)));
            Assert.Equal("coin_pack_1", JSON.Parse(Call<string>(s, r => sc.GetPlayerShopList(r, false)))[0]["item_id"].Value);
            Assert.False(string.IsNullOrEmpty(JSON.Parse(Call<string>(s, r => sc.GetShareToken(r, false)))["share_token"].Value));

            string group = Unique("Top");
            // CreateGroup's result is ignored; the test polls the top groups until the name
            // appears.
            sc.StartCoroutine(sc.CreateGroup(_ => { }, group, 1));
            s.Until(() => Call<string>(s, r => sc.GetTopGroups(r, false)).Contains(group));

            // The profile as the server has it now (renamed elsewhere) comes back with the game info.
            PostTo(server.Url, "setNickname", SystemInfo.deviceUniqueIdentifier, ("token", LocalDB.Token), ("nickname", "Renamed"), ("icon_id", "4"));
            // Fetching the game info also refreshes playerProfileInfo with the server's renamed
            // profile.
            Assert.True(Call<bool>(s, r => sc.GetPlayerGameInfo(r, false)));
            Assert.Equal("Renamed", JSON.Parse(LocalDB.playerProfileInfo)["nickname"].Value);
            Assert.Equal(4, JSON.Parse(LocalDB.playerProfileInfo)["icon_id"].AsInt);
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void AServerThatIsDownOrAnswersAPageShowsItsMessage()
    {
        // A listener on port 0 takes a free port, and stopping it leaves a port where nothing
        // listens.
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        string down = "http://127.0.0.1:" + ((System.Net.IPEndPoint)probe.LocalEndpoint).Port + "/api";
        probe.Stop();
        string connection;
        using (var s = new Session(serverUrl: down))
        {
            connection = Describe(EnumCollection.GameText.InternetConnectionError);
            s.Type("nicknameField", "Offline");
            s.Toggle("termsToggle", true);
            s.Click("registerButton");
            // Registration shows the connection error and stays in the entry scene.
            s.Until(() => Message() != null);
            Assert.Equal(connection, Message());
            s.Frames(10);
            Assert.Equal("entry", s.Scene);
        }
        // A signed-up player whose server goes down: the groups panel shows the message and closes.
        using (var s = Ready(Unique("Later")))
        {
            // The URL is switched only after sign-up, so only the groups call fails.
            LocalDB.UrlBody = down;
            s.Click("groupsButton");
            s.Until(() => Message() != null);
            s.Until(() => !Session.Active("GroupsPanel"));
            Assert.Equal(connection, Message());
        }
        // A server answering a page that isn't JSON: Oops, and the loading hides.
        var page = new System.Net.HttpListener();
        // Listens on the root of the same port and answers every request with an HTML page.
        page.Prefixes.Add(down.Replace("/api", "/"));
        page.Start();
        System.Threading.Tasks.Task.Run(() =>
        {
            // Stopping the listener ends the loop; GetContext throws after Stop, and the catch
            // swallows it.
            while (page.IsListening)
                try
                {
                    var context = page.GetContext();
                    context.Response.OutputStream.Write(System.Text.Encoding.UTF8.GetBytes("<html>Bad gateway</html>"));
                    context.Response.Close();
                }
                catch (Exception) { }
        });
        try
        {
            using var s = Ready(Unique("Paged"));
            LocalDB.UrlBody = down;
            s.Click("groupsButton");
            // Waits for both the message and the loading indicator to disappear.
            s.Until(() => Message() != null && !Session.Active("loading"));
            Assert.Equal(Describe(EnumCollection.GameText.Oops), Message());
        }
        finally
        {
            page.Stop();
        }
    }
}
