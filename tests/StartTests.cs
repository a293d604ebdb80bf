/*
 * Start-up tests, each on a fresh Session: sign-up from the entry scene, first-run setup and when
 * it resets, refused sign-ups, a failed connection, and a returning player. Tests that need a
 * later start keep the first Session's Prefs path and pass it to a new Session, so the same saved
 * data is loaded again.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewPlayerSignsUpAndReachesMain()
    {
        using var s = new Session();
        Assert.Equal("entry", s.Scene);
        // Picks avatar 3 before signing up, so the stored avatar checked below shows the pick came
        // back in the server's profile.
        s.Toggle("avatar3", true);
        s.SignUp("Tester");
        Assert.False(string.IsNullOrEmpty(LocalDB.Token));
        // The server's answer (its profile) sets the name and avatar the player picked.
        Assert.Equal("Tester", LocalDB.Username);
        Assert.Equal(3, LocalDB.PlayerAvatar);
        // tile0 being present shows the main scene's board has been built.
        Assert.True(Session.Active("tile0"));
    }

    // First run: GameInit resets the saved data from its defaults, a guest name is proposed, and the
    // language can be chosen. A later start keeps the data; a new app version resets it again.
    [Fact]
    public void FirstRunSetsUpOnceAndOffersGuestNameAndLanguage()
    {
        string prefs;
        // The first Session's file path is kept so the next two starts reuse the same saved data.
        using (var s = new Session())
        {
            prefs = s.Prefs;
            Assert.Equal(1, PlayerPrefs.GetInt("AppInitialized"));
            Assert.Equal(Session.Server.Url, LocalDB.UrlBody);
            // A fresh install starts the tutorial at step 0 with no coins.
            Assert.Equal(0, LocalDB.ReturnGuidIndex());
            Assert.Equal(0, LocalDB.ReturnCurrentPlayerCoin_Double());
            Assert.True(LocalDB.ReturnLevelTarget(0) > 0);
            Assert.Equal("english", LocalDB.GameLanguage);
            string guest = Session.Find("nicknameField").GetComponent<InputField>().text;
            Assert.Matches(@"^Guest \d+$", guest);
            Assert.Equal(guest, LocalDB.Username);
            Assert.Equal("Register", Session.TextOf("title"));

            Session.Find("languageDropdown").GetComponent<Dropdown>().value = 1;  // chinese: the English texts
            s.Frames(2);
            Assert.Equal("chinese", LocalDB.GameLanguage);
            Assert.Equal("Register", Session.TextOf("title"));
            Session.Find("languageDropdown").GetComponent<Dropdown>().value = 4;
            s.Frames(2);
            Assert.Equal("persian", LocalDB.GameLanguage);
            Assert.True(Persian(Session.TextOf("title")));
            // These coins show whether the next start keeps the data or resets it.
            LocalDB.AddToPlayerTotalCoin(500);
        }
        using (var s = new Session(prefs))
        {
            Assert.Equal("entry", s.Scene);
            Assert.Equal(500, LocalDB.ReturnCurrentPlayerCoin_Double());
            Assert.Equal("persian", LocalDB.GameLanguage);
            Assert.True(Persian(Session.TextOf("title")));
            Assert.Equal(LocalDB.Username, Session.Find("nicknameField").GetComponent<InputField>().text);
            // Storing an older app version makes the third start see a version change, so coins
            // and language go back to their defaults.
            PlayerPrefs.SetString("LastStoredAppVersion", "0.9");
        }
        using (var s = new Session(prefs))
        {
            Assert.Equal(0, LocalDB.ReturnCurrentPlayerCoin_Double());
            Assert.Equal("english", LocalDB.GameLanguage);
            Assert.Equal("Register", Session.TextOf("title"));
        }
    }

    // Arabic presentation forms (FB50–FDFF, FE70–FEFF): what Fa makes of Persian letters.
    static bool Persian(string text) => text.Any(c => c >= '\uFB50' && c <= '\uFDFF' || c >= '\uFE70' && c <= '\uFEFF');

    [Fact]
    public void SignUpRefusesWithoutTermsOrValidName()
    {
        using var s = new Session();
        // The terms toggle is still off here, so registering only brings up the privacy message.
        s.Type("nicknameField", "Tester");
        s.Click("registerButton");
        Assert.True(Session.Active("massagePanel"));
        Assert.Equal("Please accept the privacy policy first.", Session.TextOf("massage(Clone)").Trim());
        s.Click("massageCloseButton");

        s.Toggle("termsToggle", true);
        // Each name should be refused without a message: too short, with punctuation, blank, and
        // 21 characters long.
        foreach (var name in new[] { "ab", "Tester!", "   ", "abcdefghijklmnopqrstu" })
        {
            s.Type("nicknameField", name);
            s.Click("registerButton");
            // Forty frames give any request time to start; the game must still show no panel and
            // no loading view, and hold no token.
            s.Frames(40);
            Assert.Equal("entry", s.Scene);
            Assert.False(Session.Active("massagePanel"));
            Assert.False(Session.Active("loading"));
            Assert.True(string.IsNullOrEmpty(LocalDB.Token));
        }
    }

    [Fact]
    public void SignUpWithServerDownShowsConnectionErrorAndStays()
    {
        // The test expects this address to refuse the connection, so register fails.
        using var s = new Session(serverUrl: "http://127.0.0.1:1/api");
        s.Toggle("termsToggle", true);
        s.Click("registerButton");
        s.Until(() => Session.Active("massagePanel"));
        Assert.Equal("No internet connection. Please try again.", Session.TextOf("massage(Clone)").Trim());
        // These extra frames check that after the error the game neither moves on to main nor
        // leaves the loading view up.
        s.Frames(30);
        Assert.Equal("entry", s.Scene);
        Assert.True(string.IsNullOrEmpty(LocalDB.Token));
        Assert.False(Session.Active("loading"));
    }

    // A returning player (token and name saved) goes straight to main with the saved board and coins.
    [Fact]
    public void ReturningPlayerGoesStraightToMainWithSavedBoardAndCoins()
    {
        string prefs;
        using (var s = new Session())
        {
            s.SignUp("Keeper");
            prefs = s.Prefs;
            // Tile 2 gets an open box at level 4 and tile 3 a level-0 normal_0 box; the rest of
            // the board is left empty.
            LocalDB.SetElemanLevelOnThisTile(2, EnumCollection.boxType.openBox, 4);
            LocalDB.SetElemanLevelOnThisTile(3, EnumCollection.boxType.normal_0, 0);
            LocalDB.AddToPlayerTotalCoin(1234);
        }
        using (var s = new Session(prefs))
        {
            // A saved token sends the game from entry to main by itself; Until waits in real time
            // for that.
            s.Until(() => s.Scene == "main");
            s.Frames(3);
            Assert.Equal("Keeper", LocalDB.Username);
            // The check is at least 1234, not equal, so the total may have grown since the first
            // session.
            Assert.True(LocalDB.ReturnCurrentPlayerCoin_Double() >= 1234);
            var tiles = Object.FindObjectsOfType<TileClass>();
            var car = tiles.First(t => t.index == 2).eleman;
            Assert.True(car != null && car.elementLevel == 4 && car.myBoxType == EnumCollection.boxType.openBox);
            Assert.Equal(EnumCollection.boxType.normal_0, tiles.First(t => t.index == 3).eleman.myBoxType);
            // Only the two saved tiles may hold an element, so loading adds nothing else to the
            // board.
            Assert.DoesNotContain(tiles, t => t.index != 2 && t.index != 3 && t.eleman != null);
        }
    }
}
