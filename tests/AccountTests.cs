using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AccountTests
{
    // A signed-up player past the tutorial, started again (so main shows its whole bottom bar).
    static Session Player(string prefs = null)
    {
        // Without prefs, a throwaway session signs up and moves the guide on, and is disposed once
        // its Prefs are read; the returned session is a fresh start from those prefs in both
        // cases.
        if (prefs == null)
            using (var s = new Session()) { s.SignUp("Tester"); LocalDB.SetGuidIndex((int)EnumCollection.GuidIndex.BuyElemanSpecials); prefs = s.Prefs; }
        var r = new Session(prefs);
        r.Until(() => r.Scene == "main");
        r.Frames(5);
        return r;
    }

    // What the server stand-in holds for this token (asked over its own HTTP API).
    static JsonNode OnServer(string token)
    {
        using var http = new HttpClient();
        var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["token"] = token });
        var answer = http.PostAsync(Session.Server.Url + "/getPlayerGameInfo/test", form).Result.Content.ReadAsStringAsync().Result;
        // The reply's content node holds the profile and game_info objects the tests read; both
        // calls block on Result, so each check waits for the answer.
        return JsonNode.Parse(answer)["content"];
    }

    /// <summary>
    /// Looks for characters in the Unicode Arabic Presentation Forms-A and Forms-B blocks, the
    /// shaped letter forms; Latin text, and Persian left unshaped in the basic Arabic block, give
    /// false.
    /// </summary>
    static bool Persian(string text) => text.Any(c => c >= '\uFB50' && c <= '\uFDFF' || c >= '\uFE70' && c <= '\uFEFF');

    [Fact]
    public void ProfileChangesNameAndAvatarOnServerAndLogsOut()
    {
        using var s = Player();
        // The token is kept because logout empties LocalDB.Token, and the server checks after
        // logout still need it.
        string token = LocalDB.Token;
        s.Click("profileButton");
        Assert.Equal("Tester", Session.Find("profileNameField").GetComponent<InputField>().text);
        Assert.True(Session.Find("avatar0").GetComponent<Toggle>().isOn);

        s.Type("profileNameField", "Renamed");
        s.Toggle("avatar4", true);
        s.Click("saveProfileButton");
        // The save goes through the server, so the test waits for the local name to change before
        // reading the avatar, the profile image and the nickname label.
        s.Until(() => LocalDB.Username == "Renamed");
        s.Frames(2);
        Assert.Equal(4, LocalDB.PlayerAvatar);
        Assert.Equal("avatar_4", Session.Find("profileImage").GetComponent<Image>().sprite.name);
        Assert.Equal("Renamed", Session.TextOf("nickname").Trim());
        Assert.Equal("Renamed", (string)OnServer(token)["profile"]["nickname"]);
        Assert.Equal(4, (int)OnServer(token)["profile"]["icon_id"]);

        // An invalid name is not sent.
        s.Type("profileNameField", "x!");
        s.Click("saveProfileButton");
        // Forty frames give a request time to finish had one been sent; the name must stay
        // unchanged both locally and on the server.
        s.Frames(40);
        Assert.Equal("Renamed", LocalDB.Username);
        Assert.Equal("Renamed", (string)OnServer(token)["profile"]["nickname"]);

        // A server that can't be reached saves nothing.
        string url = LocalDB.UrlBody;
        // Port 1 on the loopback address refuses the connection, so the save fails; the real URL
        // is restored before logout, which must reach the server.
        LocalDB.UrlBody = "http://127.0.0.1:1/api";
        s.Type("profileNameField", "Offline");
        s.Click("saveProfileButton");
        s.Until(() => Session.Active("massagePanel"));
        s.Frames(5);
        Assert.Equal("Renamed", LocalDB.Username);
        s.Click("massageCloseButton");
        LocalDB.UrlBody = url;

        // Logging out uploads the game and goes back to a fresh sign-up screen.
        LocalDB.AddToPlayerTotalCoin(777);
        s.Click("logoutButton");
        s.Until(() => s.Scene == "entry");
        s.Frames(5);
        // The 777 coins were added only locally just before logout, so the server holding exactly
        // 777 shows that logout uploaded the game info, while the local total is back to 0 for the
        // new guest.
        Assert.Equal(777, (double)OnServer(token)["game_info"]["playerTotalCoin"]);
        Assert.True(Session.Active("registerButton"));
        Assert.True(string.IsNullOrEmpty(LocalDB.Token));
        Assert.StartsWith("Guest ", Session.Find("nicknameField").GetComponent<InputField>().text);
        Assert.Equal(0, LocalDB.ReturnCurrentPlayerCoin_Double());
    }

    // Sound, music and notification toggles save their state, the music follows, and a restart shows it.
    [Fact]
    public void SettingsTogglesSaveSoundMusicAndNotifications()
    {
        string prefs;
        using (var s = Player())
        {
            // The second session below starts from these prefs and expects all three toggles off
            // and the music silent.
            prefs = s.Prefs;
            var music = AudioPlayer.Instance.musicAudioSource;
            Assert.True(music.isPlaying);
            s.Click("settingsButton");
            foreach (var name in new[] { "soundToggle", "musicToggle", "notificationToggle" })
            {
                Assert.True(Session.Find(name).GetComponent<Toggle>().isOn);
                // Each toggle turned off writes 0 to its LocalDB setting, and turning music off
                // stops the music source with no extra frames.
                s.Toggle(name, false);
            }
            Assert.Equal(0, LocalDB.SoundFX);
            Assert.Equal(0, LocalDB.MusicFX);
            Assert.Equal(0, LocalDB.LocalNotifyState);
            Assert.False(music.isPlaying);
        }
        using (var s = Player(prefs))
        {
            Assert.False(AudioPlayer.Instance.musicAudioSource.isPlaying);
            s.Click("settingsButton");
            foreach (var name in new[] { "soundToggle", "musicToggle", "notificationToggle" })
                Assert.False(Session.Find(name).GetComponent<Toggle>().isOn);
            s.Toggle("musicToggle", true);
            Assert.Equal(1, LocalDB.MusicFX);
            Assert.True(AudioPlayer.Instance.musicAudioSource.isPlaying);
        }
    }

    // Settings' language toggles: Persian localizes every text, the panels' own labels too, shaped by Fa;
    // a new start shows Persian's toggle on and English brings the texts back. Chinese shows the English texts.
    [Fact]
    public void LanguageChangeInSettingsLocalizesTexts()
    {
        string prefs, english;
        using (var s = Player())
        {
            prefs = s.Prefs;
            s.Click("achievementsButton");
            // The achievement panel's name text in English, kept to compare after switching back
            // to English and on to Chinese.
            english = Session.TextOf("name");
            Assert.False(Persian(english));

            s.Click("settingsButton");
            Assert.True(Session.Find("languageToggle0").GetComponent<Toggle>().isOn);
            // languageToggle4 picks Persian; the toggles share a group, so toggle 0, English, goes
            // off.
            s.Toggle("languageToggle4", true);
            Assert.Equal("persian", LocalDB.GameLanguage);
            Assert.False(Session.Find("languageToggle0").GetComponent<Toggle>().isOn);
            s.Click("achievementsButton");
            s.Frames(2);
            Assert.True(Persian(Session.TextOf("name")));
            Assert.Equal("persian_font", Session.Find("name").GetComponent<Text>().font.name);
        }
        using (var s = Player(prefs))
        {
            s.Click("settingsButton");
            Assert.True(Session.Find("languageToggle4").GetComponent<Toggle>().isOn);
            Assert.False(Session.Find("languageToggle0").GetComponent<Toggle>().isOn);
            // The level-up panel is shown directly to check a panel's own label after a restart in
            // Persian.
            PanelNavigator.Instansce.ShowThisPanel(EnumCollection.PanelType.levelUp);
            s.Frames(2);
            Assert.True(Persian(Session.TextOf("levelUpText")));

            s.Click("settingsButton");
            s.Toggle("languageToggle0", true);
            Assert.Equal("english", LocalDB.GameLanguage);
            PanelNavigator.Instansce.ShowThisPanel(EnumCollection.PanelType.levelUp);
            s.Frames(2);
            // Newlines in the shown label are read as spaces, so the words are compared with the
            // English level_up description.
            Assert.Equal(Localization.Instance.ReturnDescription(EnumCollection.GameText.level_up), Session.TextOf("levelUpText").Replace("\n", " "));
            s.Click("achievementsButton");
            s.Frames(2);
            Assert.Equal(english, Session.TextOf("name"));

            s.Click("settingsButton");
            s.Toggle("languageToggle1", true);
            Assert.Equal("chinese", LocalDB.GameLanguage);
            s.Click("carShopButton");
            s.Frames(2);
            Assert.True(Session.Active("carRow1"));
            s.Click("achievementsButton");
            s.Frames(2);
            Assert.Equal(english, Session.TextOf("name"));
        }
    }

    // Back (Escape) closes an open panel first, is ignored while loading, then shows the exit panel,
    // whose quit button saves the pause time and quits.
    [Fact]
    public void BackClosesPanelThenShowsExitPanelWhoseQuitButtonQuits()
    {
        using var s = Player();
        s.Click("settingsButton");
        Assert.True(Session.Active("SettingsPanel"));
        // Escape is read on the next frame; with a panel open it only closes that panel.
        EngineDriver.KeyDown(KeyCode.Escape);
        s.Frames(1);
        Assert.False(Session.Active("SettingsPanel"));
        Assert.False(Session.Active("ExitPanel"));

        // While the loading screen shows, Escape leaves it up and opens no exit panel; hiding it
        // lets the next Escape reach the exit panel.
        MainLoading.Instance.Show();
        EngineDriver.KeyDown(KeyCode.Escape);
        s.Frames(1);
        Assert.True(Session.Active("loading"));
        Assert.False(Session.Active("ExitPanel"));
        MainLoading.Instance.Hide();

        EngineDriver.KeyDown(KeyCode.Escape);
        s.Frames(1);
        Assert.True(Session.Active("ExitPanel"));
        Assert.False(EngineDriver.QuitRequested);
        s.Click("quitButton");
        s.Frames(3);
        Assert.True(EngineDriver.QuitRequested);
        // Besides requesting the quit, the quit button records that the app went to the background
        // and stores a pause time.
        Assert.Equal(1, LocalDB.ApplicationGoesToBG);
        Assert.False(string.IsNullOrEmpty(LocalDB.LastPauseTime));
    }
}
