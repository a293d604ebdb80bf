/*
 * The entry scene (build index 0): first-run setup (GameInit with the default data and the server
 * settings), the language choice and the sign-up panel. GameInit and ServerCommunications keep
 * themselves across scene loads (DontDestroyOnLoad), so main finds them.
 */
using EnumCollection;
using UnityEngine.UI;

public static partial class GameStart
{
    static void BuildEntry()
    {
        Common();

        var init = Add<GameInit>("GameInit");
        init.initConfig = Data("gameConfig.json");
        init.initPlayerGameInfo = Data("playerGameInfo.json");
        init.urlBody = ServerUrl;
        init.operationSystem = "Android";
        init.buildName = LocalDB.BuildName;

        var server = Add<ServerCommunications>("ServerCommunications");
        foreach (var f in typeof(ServerCommunications).GetFields())
            if (f.Name.EndsWith("_UrlSupplement")) f.SetValue(server, f.Name.Substring(0, f.Name.Length - "_UrlSupplement".Length));

        var account = Add<AccountPanel>("accountPanel", canvas);
        var t = account.transform;
        Txt(t, "title", "", GameText.register);
        account.AllAvatarsToggles = AvatarToggles(Go("avatars", t).transform, Add<ToggleGroup>("avatarGroup", t));
        account.nickNameField = Field(t, "nicknameField", account.SetUsername);
        account.gameObject.AddComponent<RandomUserName>().userNameField = account.nickNameField;
        Field(t, "shareTokenField", account.SetShareToken);
        account.terms = Tgl(t, "termsToggle");
        Txt(account.terms.transform, "label", "", GameText.accept_policy);
        var links = account.gameObject.AddComponent<openExternalLink>();
        Txt(Btn(t, "policyButton", links.openPolicyLink).transform, "label", "", GameText.privacy_policy);
        Txt(Btn(t, "registerButton", account.CallRegister).transform, "label", "", GameText.register);
        LanguageDropdown(t, Add<GameSettings>("GameSettings"));

        CommonLate();
    }
}
