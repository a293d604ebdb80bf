// Online jobs (14 leaderboard, 15 groups, 16 group help, 19 in-app shop, 23 manager message, 24 reset,
// 26 the server calls no screen uses) and the client's error paths, against the server stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class OnlineTests
{
    static readonly HttpClient Http = new HttpClient();

    // Another player, driven by plain HTTP calls to the server stand-in.
    static JsonNode Post(string what, string device, params (string, string)[] fields)
    {
        var form = new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2)));
        var answer = Http.PostAsync(Session.Server.Url + "/" + what + "/" + device, form).Result;
        return JsonNode.Parse(answer.Content.ReadAsStringAsync().Result);
    }

    static (string device, string token) Other(string nickname, double coin)
    {
        string device = Guid.NewGuid().ToString("N");
        string token = (string)Post("register", device, ("nickname", nickname))["content"]["token"];
        Post("setPlayerGameInfo", device, ("token", token), ("game_info", "{}"), ("coin", coin.ToString()), ("top_of_element", "3"));
        return (device, token);
    }

    // A signed-up player past the tutorial, with its saved game info edited, back at main.
    static Session Ready(string nickname, Action<JSONNode> edit = null)
    {
        var s = new Session();
        s.SignUp(nickname);
        LocalDB.SetGuidIndex(8);
        edit?.Invoke(LocalDB.playergameInfoJson);
        LocalDB.PlayerGameInfo = LocalDB.playergameInfoJson.ToString();
        LocalDB.CatchPlayerGameInfo(LocalDB.PlayerGameInfo);
        SceneManager.LoadScene(1);
        s.Frames(5);
        return s;
    }

    static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 6);

    [Fact]
    public void LeaderboardShowsTopScoresMarksOwnRowAndAGapAfterTheTenth()
    {
        for (int i = 0; i < 11; i++) Other(Unique("Top"), 1e9 + i);
        string me = Unique("Me");
        using var s = Ready(me);
        s.Click("groupsButton");
        s.Until(() => Session.Active("scoreList") && Session.Find("scoreList").transform.childCount == 12);
        var rows = Session.Find("scoreList").transform;
        Assert.Equal("gap(Clone)", rows.GetChild(10).name);
        var mine = rows.GetChild(11).GetComponent<TopScoreMember>();
        Assert.Equal(me, mine.nickname.GetComponent<Text>().text);
        Assert.Equal((Color)new Color32(255, 220, 90, 255), mine.background.color);
        Assert.NotEqual((Color)new Color32(255, 220, 90, 255), rows.GetChild(0).GetComponent<Image>().color);
        Assert.Equal("1", rows.GetChild(0).GetComponent<TopScoreMember>().orderNumber.text);
    }

    static string Message() => Session.Active("massagePanel") ? Session.TextOf("massage(Clone)").Trim() : null;

    static string Describe(EnumCollection.GameText t) => Localization.Instance.ReturnDescription(t);

    [Fact]
    public void GroupsSearchJoinCreateAndLeaveWithTheirErrorPaths()
    {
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
        s.Until(() => Session.Active("groupRow(Clone)") && Session.Find("groupList").transform.childCount == 1);
        s.Click("joinButton");
        s.Until(() => Session.Active("myGroupPanel"));
        Assert.Equal(taken, LocalDB.myGroupName);
        Assert.Equal("2", Session.TextOf("memberCount"));
        Assert.True(Session.Active("groupIcon"));

        s.Click("leaveGroupButton");
        s.Until(() => Session.Active("searchCreatePanel"));
        Assert.Equal("", LocalDB.myGroupName);
        Assert.False(Session.Active("groupIcon"));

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
        Assert.Equal(3, LocalDB.myGroupIconIndex);
        s.Click("leaveGroupButton");
        s.Until(() => Session.Active("searchCreatePanel"));
        Assert.Equal("", LocalDB.myGroupId);
    }
}
