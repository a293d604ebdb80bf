/*
 * Sets up the game's persistent local state when the first scene loads. The first instance
 * survives scene changes and is exposed through Instance. In the "entry" scene, Awake reduces the
 * two inspector JSON strings to their inner "gameConfig" and "playerGameInfo" objects. It then
 * either resets LocalDB to defaults, on a first run or a version change, or rebuilds LocalDB's
 * caches from what is already stored. ResetGame and PlayerResetItsGame both depend on those
 * reduced strings, so they are valid only after that Awake step has run.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.SceneManagement;
public class GameInit : ParentMono
{

    /// <summary>
    /// Inspector JSON that holds a "gameConfig" object; Awake overwrites this field with just that
    /// object's serialized text.
    /// </summary>
    public string initConfig;
    /// <summary>
    /// Inspector JSON that holds a "playerGameInfo" object; Awake reduces it the same way and
    /// replaces the field.
    /// </summary>
    public string initPlayerGameInfo;
    public string urlBody;
    public string buildName = "1";
    public string operationSystem;
    public string inAppTestJson;

    public static GameInit Instance { get; private set; }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this);
        }
        else

        {
            Destroy(gameObject);
            
        }

        // The JSON reduction and the reset check run only in the entry scene, so loading any other
        // scene leaves the strings and LocalDB as they are.
        if (SceneManager.GetActiveScene().name != "entry")
            return;

        var configNode = JSON.Parse(initConfig);
        configNode = configNode["gameConfig"];
        initConfig = configNode.ToString();
      
        var playerInfoNode = JSON.Parse(initPlayerGameInfo);
        playerInfoNode = playerInfoNode["playerGameInfo"];
        initPlayerGameInfo = playerInfoNode.ToString();

        // GetInt returns 0 for a missing key, so a first install takes this branch just as an
        // upgrade does, for example when the stored "1.0" differs from the running "1.1".
        if (PlayerPrefs.GetInt("AppInitialized") == 0 ||
            PlayerPrefs.GetString("LastStoredAppVersion") != Application.version)
        {
            print("Game Reset");
            // The flags are written before ResetGame so that the next launch of the same version
            // takes the cache branch.
            PlayerPrefs.SetInt("AppInitialized", 1);
            PlayerPrefs.SetString("LastStoredAppVersion", Application.version);
            ResetGame();
        }
        else
        {
            // Stored data is kept, and only the in-memory caches are rebuilt from the saved config
            // and player-info strings.
            LocalDB.CachGameConfig(LocalDB.GameConfige);
            LocalDB.CatchPlayerGameInfo(LocalDB.PlayerGameInfo);
        }
    }

    public void ResetGame()
    {
       
        // The language is set first, then config and player info are restored from the reduced
        // init strings, and every other LocalDB key is returned to its blank or default value.
        LocalDB.GameLanguage = EnumCollection.Languages.english.ToString();
        SetDefaultGameConfig();
        SetDefaultPlayerGameInfo();

        LocalDB.BuildName = buildName;
        LocalDB.NewAppVersioURL = "";
        LocalDB.Username = "";
        LocalDB.Email = "";

        LocalDB.PlayerAvatar = 0;
        LocalDB.Phone = "";
        LocalDB.ManagerMassageID = "-1";

        LocalDB.Token = "";
        LocalDB.TapCount = "0";
        LocalDB.playerLevel = "0";
        LocalDB.LastPauseTime = "";
        LocalDB.UrlBody = urlBody;

        LocalDB.os = operationSystem;
        LocalDB.playerProfileInfo = "";
        LocalDB.LastBgCoinGivenToPlayer = "0";
        LocalDB.ShaireToken = "";
        LocalDB.NewVersionDescription = "";
        LocalDB.ManagerMassageTitle = "";
        LocalDB.ForceUpdate = 0;

        LocalDB.SoundFX = 1;
        LocalDB.MusicFX = 1;
        LocalDB.LocalNotifyState = 1;
        // Stored as a UTC timestamp string, so the clock for this value starts at the moment of
        // the reset.
        LocalDB.LastShowsAdOnOpenShop = System.DateTime.UtcNow.ToString();
        LocalDB.ApplicationGoesToBG = 0;
        LocalDB.InAppList = "";
        LocalDB.myGroupName = "";
        LocalDB.myGroupId = "";
        LocalDB.myGroupIconIndex = 0;
        LocalDB.MyShareToken = "";
        LocalDB.RecivedShareToken = "";
        LocalDB.RandomBoxOrGiftBox = "";
        LocalDB.FirebaseToken = "";
    }

    public void SetDefaultPlayerGameInfo()
    {
        // The string is stored before CatchPlayerGameInfo runs because the cache is built from
        // LocalDB.PlayerGameInfo.
        LocalDB.PlayerGameInfo = initPlayerGameInfo;
        LocalDB.CatchPlayerGameInfo(LocalDB.PlayerGameInfo);
        
    }

    public void SetDefaultGameConfig()
    {
        // The same order as player info: store the default config first, then cache it.
        LocalDB.GameConfige = initConfig;
   
        LocalDB.CachGameConfig(LocalDB.GameConfige);
        
    }

    /// <summary>
    /// A partial reset that restores player progress and clears group membership and the tap count,
    /// while leaving account, sound and language settings untouched.
    /// </summary>
    public void PlayerResetItsGame()
    {
        SetDefaultPlayerGameInfo();
        LocalDB.myGroupName = "";
        LocalDB.myGroupId = "";
        LocalDB.myGroupIconIndex = 0; 
        LocalDB.TapCount = "0";
    }
}
