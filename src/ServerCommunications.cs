/*
 * Sends the game's requests to a backend and turns the answers into values for callers and for
 * LocalDB. One persistent instance is kept through the static Instanse property. Each public
 * coroutine builds a URL from LocalDB.UrlBody, one of the path-segment fields and the device ID,
 * fills a form dictionary (mostly with LocalDB.Token), and yields on OveralCorountine. That
 * routine sends the form through NewWebRequest, shows or hides the loading screen and the error
 * panel, and strips the JSON envelope. It hands back the content text, the sentinel "ok" for empty
 * content, or null on failure. Each caller checks for "ok" first, treats null or empty as failure,
 * and otherwise parses the content, stores it in LocalDB or passes it to its own callback.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;
using EnumCollection;
using SimpleJSON;

/// <summary>
/// Derives from ParentMono, so Awake, Start, OnDestroy and StartCoroutine work as Unity
/// MonoBehaviour members, assuming ParentMono derives from MonoBehaviour. All coroutines run on
/// this component, so they stop when it is destroyed.
/// </summary>
public class ServerCommunications : ParentMono {
    /// <summary>
    /// Each _UrlSupplement field is one path segment placed between LocalDB.UrlBody and the device
    /// ID. For example, body B, segment S and device D give the URL B/S/D. The values are assigned
    /// outside this code, so an empty field gives a URL with two slashes in a row.
    /// </summary>
    public string config_UrlSupplement;

    //==============Request Address============
    public string register_UrlSupplement;
    public string resetGame_UrlSupplement;
    public string getVersion_UrlSupplement;
    public string getMangerMassage_UrlSupplement;
    public string setPlayerGameInfo_UrlSupplement;
    public string getPlayerGameInfo_UrlSupplement;
    public string getTopScore_UrlSupplement;
    public string createGroup_UrlSupplement;
    public string joinGroup_UrlSupplement;
    public string getTopScoresGroups_UrlSupplement;
    public string leaveGroup_UrlSupplement;
    public string getMyGroupsInfo_UrlSupplement;
    public string searchGroup_UrlSupplement;
    public string getAdd_UrlSupplement;
    public string saveBuyItem_UrlSupplement;
    public string getShoppingListUser_UrlSupplement;
    public string getShopList_UrlSupplement;
    public string getShaireToken_UrlSupplement;
    public string setNickname_UrlSupplement;
    public string requestHelp_UrlSupplement;
    public string acceptHelp_UrlSupplement;
    public string removeHelp_UrlSupplement;

    /// <summary>
    /// When false, getDeviceID ignores OR_deviceID and reports the real hardware identifier. Awake
    /// prints a warning block whenever this is set to true.
    /// </summary>
    private bool isDeviceOverrided = false;

    /// <summary>
    /// Fixed identifier sent in place of the hardware ID. It is read only when isDeviceOverrided is
    /// true and this string is not empty.
    /// </summary>
    private string OR_deviceID = "9d9ecd3f724a4babac3ec503d77164f5";

    public ServerCommunications() {
    }

    /// <summary>
    /// The setter is public, so other code can replace the instance that Awake picks. Callers reach
    /// every request through this property.
    /// </summary>
    public static ServerCommunications Instanse { get; set; }

    /// <summary>
    /// Runs before Start on each copy of this component, so duplicate copies are removed before any
    /// of them sends a request.
    /// </summary>
    void Awake() {
        if (isDeviceOverrided == true) {
            Debug.Log("======================== WARNING ==================");
            Debug.Log("OVERRIDE DEVICE ID IS ENABLED, DO NOT PUBLISH WITH ACTIVE OVERRIDE DEVicE ID");
            Debug.Log("======================== WARNING ==================");
        }

            // The first instance to wake claims the singleton and survives scene loads. Any later
            // copy, for example one placed in a scene that is loaded again, destroys its whole
            // GameObject. Other components on that GameObject go with it.
            if (Instanse == null) {
                Instanse = this;
                DontDestroyOnLoad(this);
            } else {
                Destroy(this.gameObject);
            }
    }

    void Start() {
    }

    /// <summary>
    /// Picks the ID used as the last URL segment of every request. The override is used only if the
    /// flag is on and OR_deviceID is not empty; otherwise the device's unique identifier is
    /// returned.
    /// </summary>
    private  string getDeviceID() {
        if (isDeviceOverrided == true) {
            if (OR_deviceID == string.Empty) {
                return SystemInfo.deviceUniqueIdentifier;
            } else {
                return OR_deviceID;
            }
        } else {
            return SystemInfo.deviceUniqueIdentifier;
        }
    }
    /// <summary>
    /// Stops every pending request coroutine started on this component. Callbacks of requests cut
    /// off here are never invoked, so callers waiting on them get no answer.
    /// </summary>
    void OnDestroy() {
        StopAllCoroutines();
    }
    /// <summary>
    /// Fetches the game configuration. On success it saves the "gameConfig" child of the content to
    /// LocalDB.GameConfige, caches it, and passes the same text to Result. The sentinel "ok" is
    /// passed through as is, and a failed request or a parse error gives an empty string.
    /// </summary>
    public IEnumerator GetGameConfig(Action<string> Result, bool loading) {
        string url = string.Concat(LocalDB.UrlBody, "/", config_UrlSupplement, "/", getDeviceID());

        var Field = new Dictionary<string, string>() {
            {"build_name", LocalDB.BuildName},
            {"app_version", LocalDB.AppVersion.ToString()},
            {"os", LocalDB.os},
            {"token", LocalDB.Token},
        };

        string getConfigResult = string.Empty;
        // The lambda writes into the local variable, and the yield makes this coroutine wait until
        // OveralCorountine finishes. Only after that is getConfigResult read. If the response
        // carries neither "ok" nor "error" as its result, the lambda never runs and the variable
        // stays empty.
        yield return StartCoroutine(OveralCorountine(Field, value => getConfigResult = value, requestMethode.post, url, loading));

        if (getConfigResult == "ok") {
            Result.Invoke(getConfigResult);
            yield break;
        }

        if (!string.IsNullOrEmpty(getConfigResult)) {
            try {
                JSONNode RecivedMassage = JSON.Parse(getConfigResult);
                // Only the nested "gameConfig" node is kept, not the whole content object. The
                // node is re-serialized with ToString before it is stored.
                RecivedMassage = RecivedMassage["gameConfig"];
                LocalDB.GameConfige = RecivedMassage.ToString();
                LocalDB.CachGameConfig(LocalDB.GameConfige);
                Result.Invoke(LocalDB.GameConfige);
            } catch (Exception e) {
                Debug.Log(e.Message);
                Result.Invoke(string.Empty);
            }
        } else {
            Result.Invoke(string.Empty);
        }
    }

    /// <summary>
    /// Registers this device with the backend and seeds local state from the reply. It stores the
    /// session token, the game info, the game config and the profile, or falls back to defaults
    /// through GameInit. It also stamps the register and reset dates. Result receives the raw
    /// content text, "ok", or an empty string on failure.
    /// </summary>
    public IEnumerator CallRegister(Action<string> Result, bool showLoading = true) {
        string url = string.Concat(LocalDB.UrlBody, "/", register_UrlSupplement, "/", getDeviceID());
        print(url);

        // Besides the nickname and avatar, the form carries the received share token, the push
        // token and the OS description. All values are read from LocalDB at call time.
        var Field = new Dictionary<string, string>() {
            {"nickname", LocalDB.Username},
            {"app_version", LocalDB.AppVersion.ToString()},
            {"build_name", LocalDB.BuildName.ToString()},
            {"os", LocalDB.os.ToString()},
            {"share_token", LocalDB.RecivedShareToken},
            {"icon_id", LocalDB.PlayerAvatar.ToString()},
            {"firebase_token", LocalDB.FirebaseToken},
            {"systemInfo", SystemInfo.operatingSystem}
        };
        

        string registerResult = string.Empty;
        yield return StartCoroutine(OveralCorountine(Field, value => registerResult = value, requestMethode.post, url, showLoading));
        if (registerResult == "ok") {
            Result.Invoke(registerResult);
            yield break;
        }
        // Here registerResult is already the inner "content" JSON, because OveralCorountine
        // removed the outer envelope. Unlike most methods in this class, this parsing is not
        // wrapped in a try block.
        if (!string.IsNullOrEmpty(registerResult)) {
            print("registerResult : " + registerResult);
            var RecivedMassage = JSON.Parse(registerResult);
            // Every later request sends this token, so it must be stored before any of them runs.
            // SetPlayerGameInfo refuses to send while it is empty.
            LocalDB.Token = RecivedMassage["token"].Value;
            print(RecivedMassage["game_info"].ToString());
            // An empty string node serializes with ToString as two quote characters, so comparing
            // with "\"\"" catches a field that is present but blank. In that case default game
            // info is applied instead.
            if (RecivedMassage["game_info"] != null && !string.IsNullOrEmpty(RecivedMassage["game_info"].ToString()) &&
                RecivedMassage["game_info"].ToString() != "\"\"") {
                print("1");
                LocalDB.PlayerGameInfo = RecivedMassage["game_info"].ToString();
                print("2");
                LocalDB.CatchPlayerGameInfo(LocalDB.PlayerGameInfo);
                print("3");
            } else {
                GameInit.Instance.SetDefaultPlayerGameInfo();
                print("4");
            }

            if (RecivedMassage["game_config"] != null && !string.IsNullOrEmpty(RecivedMassage["game_config"].ToString()) &&
                RecivedMassage["game_config"].ToString() != "\"\"") {
                // The game config is nested one more level, as game_config.gameConfig, the same
                // shape that GetGameConfig reads.
                LocalDB.GameConfige = RecivedMassage["game_config"]["gameConfig"].ToString();
                print("5");
                LocalDB.CachGameConfig(LocalDB.GameConfige);
                print("6");
            } else {
                GameInit.Instance.SetDefaultGameConfig();
                print("7");
            }

            // The profile is optional: when it is missing or blank, the locally stored nickname
            // and avatar stay as they were.
            if (RecivedMassage["profile"] != null && !string.IsNullOrEmpty(RecivedMassage["profile"].ToString()) &&
                RecivedMassage["profile"].ToString() != "\"\"") {
                LocalDB.Username = RecivedMassage["profile"]["nickname"].Value;
                print("8");
                LocalDB.PlayerAvatar = RecivedMassage["profile"]["icon_id"].AsInt;
                print("9");
            }
            // Both fields store today's date as text in the current culture's format. They are set
            // only after a non-empty register reply, and not when the reply is "ok".
            LocalDB.registerTime = DateTime.Today.ToString();
            print("10");
            LocalDB.forceResetChecker = DateTime.Today.ToString();
            print("11");
            Debug.Log("REGISTER TIME : " + LocalDB.registerTime);
            Result.Invoke(registerResult);
        } else {
            Result.Invoke(string.Empty);
        }
    }

    /// <summary>
    /// Asks the backend to reset the game for this device. Any non-empty reply that parses,
    /// including "ok", reports true; a failed request or unparsable content reports false. The
    /// parsed value itself is not inspected.
    /// </summary>
    public IEnumerator ResetGame(Action<bool> Result, bool showLoading = true) {
        string url = string.Concat(LocalDB.UrlBody, "/", resetGame_UrlSupplement, "/", getDeviceID());
        var Field = new Dictionary<string, string>() {
            {"token", LocalDB.Token},
            {"app_version", LocalDB.AppVersion.ToString()},
            {"build_name", LocalDB.BuildName.ToString()}
        };

        string resetGameResult = string.Empty;
        yield return StartCoroutine(OveralCorountine(Field, value => resetGameResult = value, requestMethode.post, url, showLoading));
        print(resetGameResult);
        if (resetGameResult == "ok") {
            Result.Invoke(true);
            yield break;
        }

        if (!string.IsNullOrEmpty(resetGameResult)) {
            try {
                var RecivedMassage = JSON.Parse(resetGameResult);
                Result.Invoke(true);
            } catch (Exception e) {
                Debug.Log(e.Message);
                Result.Invoke(false);
            }
        } else {
            Result.Invoke(false);
        }
    }

    /// <summary>
    /// Checks whether a newer app build exists. It reports true only when the server's app_version
    /// is greater than LocalDB.AppVersion, and records the download link and force flag in that
    /// case. An "ok" reply, an empty reply or any exception reports false.
    /// </summary>
    public IEnumerator CallCkeckAppVersion(Action<bool> Result, bool showLoading) {
        string url = string.Concat(LocalDB.UrlBody, "/", getVersion_UrlSupplement, "/", getDeviceID());
        var Field = new Dictionary<string, string> {
            {"token", LocalDB.Token},
        };

        string CheckVersionResult = string.Empty;
        yield return StartCoroutine(OveralCorountine(Field, value => CheckVersionResult = value, requestMethode.post, url, showLoading));
        if (CheckVersionResult == "ok") {
            Result.Invoke(false);
            yield break;
        }
        try {
            print(CheckVersionResult);
            if (!string.IsNullOrEmpty(CheckVersionResult)) {
                var RecivedMassage = JSON.Parse(CheckVersionResult);
                // For example, local version 12 and server version 14 give true, with ForceUpdate
                // set to 1 if force_update is 1 or more. A missing app_version reads as 0 through
                // AsInt, so no update is reported.
                if (LocalDB.AppVersion < RecivedMassage["app_version"].AsInt) {
                    LocalDB.NewAppVersioURL = RecivedMassage["link"].Value;
                    if (RecivedMassage["force_update"].AsInt > 0) {
                        LocalDB.ForceUpdate = 1;
                    } else {
                        LocalDB.ForceUpdate = 0;
                    }
                    Result.Invoke(true);
                } else {
                    Result.Invoke(false);
                }
            } else {
                Result.Invoke(false);
            }
        } catch {
            Result.Invoke(false);
        }
    }

    /// <summary>
    /// Fetches the manager message in the current game language. It reports true when the message
    /// is newer than the one last seen, and also when the reply is the "ok" sentinel. It reports
    /// false for an older message, an empty reply or any parse error.
    /// </summary>
    public IEnumerator ManagerMSGCaller(Action<bool> Result, bool showLoading) {
        string url = string.Concat(LocalDB.UrlBody, "/", getMangerMassage_UrlSupplement, "/", getDeviceID());
        var Field = new Dictionary<string, string>() {
            {"token", LocalDB.Token},
            {"app_version", LocalDB.AppVersion.ToString()},
            {"build_name", LocalDB.BuildName},
            {"language", LocalDB.GameLanguage}
        };

        string MesssageResult = string.Empty;
        Debug.Log("MESSAGE URL : " + url + "\n" + LocalDB.AppVersion.ToString() + " = " + LocalDB.BuildName + " = " + LocalDB.GameLanguage);
        yield return StartCoroutine(OveralCorountine(Field, value => MesssageResult = value, requestMethode.post, url, showLoading));
        if (MesssageResult == "ok") {
            Debug.Log("MESSAGE IS OK    " + MesssageResult);
            Result.Invoke(true);
            yield break;
        }
        try {
            print(MesssageResult);
            if (!string.IsNullOrEmpty(MesssageResult)) {
                var RecivedMassage = JSON.Parse(MesssageResult);
                // The stored ManagerMassageID is parsed as a double and compared with created_at.
                // For example, stored "100" and created_at 150 mean the message is new and it is
                // saved. An empty or non-numeric stored ID throws, and the catch below reports
                // false.
                if (double.Parse(LocalDB.ManagerMassageID) < RecivedMassage["created_at"].AsDouble) {
                    // The whole message object is stored as JSON text, not just an ID.
                    // ManagerMassageID is not updated here.
                    LocalDB.ManagerMassage = RecivedMassage.ToString();
                    Result.Invoke(true);
                } else {
                    Result.Invoke(false);
                }
            } else {
                Result.Invoke(false);
            }
        } catch {
            Result.Invoke(false);
        }
    }

    /// <summary>
    /// Uploads the player's game info, coin rate and highest discovered element level. Without a
    /// token it reports false at once and sends nothing. Any non-empty reply, including "ok",
    /// counts as success.
    /// </summary>
    public IEnumerator SetPlayerGameInfo(Action<bool> Result, bool showLoading = true) {

        if (string.IsNullOrEmpty(LocalDB.Token)) {
            Result(false);
            yield break;
        }
        string url = string.Concat(LocalDB.UrlBody, "/", setPlayerGameInfo_UrlSupplement, "/", getDeviceID());

        // The coin value comes from LocalDB.ReturnCoinPerSecound, which is already a string. The
        // element level is converted with ToString.
        var Field = new Dictionary<string, string>() {
            {"token", LocalDB.Token},
            {"game_info", LocalDB.PlayerGameInfo},
            {"coin", LocalDB.ReturnCoinPerSecound()},
            {"top_of_element", LocalDB.MaxDiscoveredElemanLevel().ToString()}
        };

        string SetPlayerGameInfoResult = string.Empty;
        yield return StartCoroutine(OveralCorountine(Field, value => SetPlayerGameInfoResult = value, requestMethode.post, url, showLoading));

        if (SetPlayerGameInfoResult == "ok") {
            Result.Invoke(true);
            yield break;
        }

        if (!string.IsNullOrEmpty(SetPlayerGameInfoResult)) {
            Result.Invoke(true);
        } else {
            Result.Invoke(false);
        }
    }

    /// <summary>
    /// Downloads the profile and game info for this device and stores both in LocalDB as JSON text.
    /// Unlike CallRegister, it does not call CatchPlayerGameInfo. "ok" counts as success without
    /// changing anything stored.
    /// </summary>
    public IEnumerator GetPlayerGameInfo(Action<bool> Result, bool loading) {
        string url = string.Concat(LocalDB.UrlBody, "/", getPlayerGameInfo_UrlSupplement, "/", getDeviceID());
         
        var Field = new Dictionary<string, string>() {
            {"token", LocalDB.Token}
        };

        string getPlayerGameInfo = string.Empty;
        yield return StartCoroutine(OveralCorountine(Field, value => getPlayerGameInfo = value, requestMethode.post, url, loading));
        print(getPlayerGameInfo);
        if (getPlayerGameInfo == "ok") {
            Result.Invoke(true);
            yield break;
        }

        if (!string.IsNullOrEmpty(getPlayerGameInfo)) {
            try {
                var RecivedMassage = JSON.Parse(getPlayerGameInfo);
                // A missing key gives a node whose ToString may be empty, so a reply without
                // "profile" or "game_info" can overwrite the stored value with that text instead
                // of throwing.
                LocalDB.playerProfileInfo = RecivedMassage["profile"].ToString();
                LocalDB.PlayerGameInfo = RecivedMassage["game_info"].ToString();
                print("LocalDB.PlayerGameInfo : " + LocalDB.PlayerGameInfo);
                Result.Invoke(true);
            } catch (Exception e) {
                Debug.Log(e.Message);
                Result.Invoke(false);
            }
        } else {
            Result.Invoke(false);
        }
    }

    /// <summary>
    /// Returns the leaderboard content as JSON text for the caller to parse. Parsing here only
    /// checks the text and re-serializes it; a parse error or a failed request gives an empty
    /// string.
    /// </summary>
    public IEnumerator GetTopScores(Action<string> Result, bool loading = true) {
        string url = string.Concat(LocalDB.UrlBody, "/", getTopScore_UrlSupplement, "/", getDeviceID());
        var Field = new Dictionary<string, string>() {
            {"token", LocalDB.Token}
        };

        string getTopScoresResult = string.Empty;
        yield return StartCoroutine(OveralCorountine(Field, value => getTopScoresResult = value, requestMethode.post, url, loading));
        if (getTopScoresResult == "ok") {
            Result.Invoke(getTopScoresResult);
            yield break;
        }

        if (!string.IsNullOrEmpty(getTopScoresResult)) {
            try {
                print(getTopScoresResult);
                var RecivedMassage = JSON.Parse(getTopScoresResult);
                Result.Invoke(RecivedMassage.ToString());
            } catch (Exception e) {
                Debug.Log(e.Message);
                Result.Invoke(string.Empty);
            }
        } else {
            Result.Invoke(string.Empty);
        }
    }

    /// <summary>
    /// Creates a group with the given name and icon and returns the server's content as JSON text.
    /// A duplicate name is reported by OveralCorountine through the NameRepetitive message, and
    /// this method then passes an empty string to Result.
    /// </summary>
    public IEnumerator CreateGroup(Action<string> Result, string name, int groupIcon, bool loading = true) {
        string url = string.Concat(LocalDB.UrlBody, "/", createGroup_UrlSupplement, "/", getDeviceID());

        var Field = new Dictionary<string, string>() {
            {"token", LocalDB.Token},
            {"name", name},
            {"icon_id", groupIcon.ToString()},
        };

        string createGroupResult = string.Empty;
        yield return StartCoroutine(OveralCorountine(Field, value => createGroupResult = value, requestMethode.post, url, loading));
        print(createGroupResult);

        if (createGroupResult == "ok") {
            Result.Invoke(createGroupResult);
            yield break;
        }

        if (!string.IsNullOrEmpty(createGroupResult)) {
            try {
                var RecivedMassage = JSON.Parse(createGroupResult);
                Result.Invoke(RecivedMassage.ToString());
            } catch (Exception e) {
                Debug.Log(e.Message);
                Result.Invoke(string.Empty);
            }
        } else {
            Result.Invoke(string.Empty);
        }
    }

    /// <summary>
    /// Joins the group whose ID is given and returns the server content re-serialized as JSON. "ok"
    /// means an empty content, and an empty string means failure.
    /// </summary>
    public IEnumerator JoinGroup(Action<string> Result, string groupId, bool loading = true) {
        string url = string.Concat(LocalDB.UrlBody, "/", joinGroup_UrlSupplement, "/", getDeviceID());
        var Field = new Dictionary<string, string>() {
            {"token", LocalDB.Token},
            {"id", groupId}
        };

        string JoinGroupResult = string.Empty;
        yield return StartCoroutine(OveralCorountine(Field, value => JoinGroupResult = value, requestMethode.post, url, loading));
        print(JoinGroupResult);

        if (JoinGroupResult == "ok") {
            Result.Invoke(JoinGroupResult);
            yield break;
        }
        if (!string.IsNullOrEmpty(JoinGroupResult)) {
            try {
                var RecivedMassage = JSON.Parse(JoinGroupResult);
                Result.Invoke(RecivedMassage.ToString());
            } catch (Exception e) {
                Debug.Log(e.Message);
                Result.Invoke(string.Empty);
            }
        } else {
            Result.Invoke(string.Empty);
        }
    }

    /// <summary>
    /// Leaves the given group. The result handling is the same as JoinGroup: "ok", JSON content, or
    /// an empty string on failure.
    /// </summary>
    public IEnumerator LeaveGroup(Action<string> Result, string groupID, bool loading = true) {
        string url = string.Concat(LocalDB.UrlBody, "/", leaveGroup_UrlSupplement, "/", getDeviceID());

        var Field = new Dictionary<string, string>() {
            {"token", LocalDB.Token},
            {"id", groupID}
        };

        string LeaveGroupResult = string.Empty;
        yield return StartCoroutine(OveralCorountine(Field, value => LeaveGroupResult = value, requestMethode.post, url, loading));
        print(LeaveGroupResult);

        if (LeaveGroupResult == "ok") {
            Result.Invoke(LeaveGroupResult);
            yield break;
        }
        if (!string.IsNullOrEmpty(LeaveGroupResult)) {
            try {
                var RecivedMassage = JSON.Parse(LeaveGroupResult);
                Result.Invoke(RecivedMassage.ToString());
            } catch (Exception e) {
                Debug.Log(e.Message);
                Result.Invoke(string.Empty);
            }
        } else {
            Result.Invoke(string.Empty);
        }
    }
    /// <summary>
    /// Fetches the top-ranked groups and returns the content as JSON text, "ok" when empty, or an
    /// empty string on failure.
    /// </summary>
    public IEnumerator GetTopGroups(Action<string> Result, bool loading) {
        string url = string.Concat(LocalDB.UrlBody, "/", getTopScoresGroups_UrlSupplement, "/", getDeviceID());
        var Field = new Dictionary<string, string>() {
            {"token", LocalDB.Token}
        };

        string getTopsGroups = string.Empty;
        yield return StartCoroutine(OveralCorountine(Field, value => getTopsGroups = value, requestMethode.post, url, loading));
        print(getTopsGroups);

        if (getTopsGroups == "ok") {
            Result.Invoke(getTopsGroups);
            yield break;
        }

        if (!string.IsNullOrEmpty(getTopsGroups)) {
            try {
                var RecivedMassage = JSON.Parse(getTopsGroups);
                Result.Invoke(RecivedMassage.ToString());
            } catch (Exception e) {
                Debug.Log(e.Message);
                Result.Invoke(string.Empty);
            }
        } else {
            Result.Invoke(string.Empty);
        }
    }
    /// <summary>
    /// Fetches the groups this player belongs to. Parse failures are logged as errors rather than
    /// plain logs. The showGroupErrors flag is forwarded to OveralCorountine's showCustomError
    /// parameter.
    /// </summary>
    public IEnumerator GetMyGroupInfo(Action<string> Result, bool loading , bool showGroupErrors) {

        // Range with int arguments excludes the upper bound, so rd is 1555 to 9998. The URL
        // becomes B/S/D?4821 for rd 4821, so repeated calls use different URLs while sending the
        // same form.
        int rd = UnityEngine.Random.Range(1555, 9999);
        string url = string.Concat(LocalDB.UrlBody, "/", getMyGroupsInfo_UrlSupplement, "/", getDeviceID()+ "?" + rd);


        var Field = new Dictionary<string, string>() {
            {"token", LocalDB.Token},
        };

        string getMyGroups = string.Empty;
        yield return StartCoroutine(OveralCorountine(Field, value => getMyGroups = value , requestMethode.post, url, loading, showGroupErrors));
        print(getMyGroups);
        if (getMyGroups == "ok") {
            Result.Invoke(getMyGroups);
            yield break;
        }

        if (!string.IsNullOrEmpty(getMyGroups)) {
            try {
                var RecivedMassage = JSON.Parse(getMyGroups);
                Result.Invoke(RecivedMassage.ToString());
            } catch (Exception e) {
                 Debug.LogError("_____GETGROUPNAME:" +e.Message) ;
                Result.Invoke(string.Empty);
            }
        } else {
            Result.Invoke(string.Empty);
        }
    }

    /// <summary>
    /// Searches groups. searchKeyType goes in as "key" and groupName as "value", so the key chooses
    /// which field the server matches against. A "Group not found." error reply gives an empty
    /// result without the generic error panel.
    /// </summary>
    public IEnumerator SearchGroups(Action<string> Result, string searchKeyType, string groupName, bool loading, bool showGroupErrors) {
        string url = string.Concat(LocalDB.UrlBody, "/", searchGroup_UrlSupplement, "/", getDeviceID());

        var Field = new Dictionary<string, string>() {
            {"token", LocalDB.Token},
            {"key", searchKeyType},
            {"value", groupName},
        };

        string searchGroupResult = string.Empty;
        yield return StartCoroutine(OveralCorountine(Field, value => searchGroupResult = value, requestMethode.post, url, loading, showGroupErrors));
        print(searchGroupResult);

        if (searchGroupResult == "ok") {
            Result.Invoke(searchGroupResult);
            yield break;
        }

        if (!string.IsNullOrEmpty(searchGroupResult)) {
            try {
                var RecivedMassage = JSON.Parse(searchGroupResult);
                Result.Invoke(RecivedMassage.ToString());
            } catch (Exception e) {
                Debug.Log(e.Message);
                Result.Invoke(string.Empty);
            }
        } else {
            Result.Invoke(string.Empty);
        }
    }
    /// <summary>
    /// Requests an advertisement of one kind and returns its content as JSON text. The caller's
    /// type word is translated to the server's ad type name before sending.
    /// </summary>
    public IEnumerator GetAdd(Action<string> Result, string addType, bool loading) {
        string url = string.Concat(LocalDB.UrlBody, "/", getAdd_UrlSupplement, "/", getDeviceID());
        var Field = new Dictionary<string, string>() {
            {"token", LocalDB.Token}
        };
        string type_content_ad = string.Empty;
        // The mapping is "banner" to "Banner", "video" to "30sBanner" and "image" to "7sBanner".
        // Any other word, or null, leaves type_content_ad empty, and the empty value is still
        // sent.
        switch (addType) {
            case "banner":
                type_content_ad = "Banner";
                break;
            case "video":
                type_content_ad = "30sBanner";
                break;
            case "image":
                type_content_ad = "7sBanner";
                break;
        }
        Field.Add("type_content_ad", type_content_ad);
        string GetAddResult = string.Empty;
        yield return StartCoroutine(OveralCorountine(Field, value => GetAddResult = value, requestMethode.post, url, loading));
        print(GetAddResult);
        if (GetAddResult == "ok") {
            Result.Invoke(GetAddResult);
            yield break;
        }
        if (!string.IsNullOrEmpty(GetAddResult)) {
            try {
                var RecivedMassage = JSON.Parse(GetAddResult);
                Result.Invoke(RecivedMassage.ToString());
            } catch (Exception e) {
                Debug.Log(e.Message);
                Result.Invoke(string.Empty);
            }
        } else {
            Result.Invoke(string.Empty);
        }
    }
    /// <summary>
    /// Starts the purchase report and returns at once without waiting. The loading screen is shown
    /// while it runs.
    /// </summary>
    public void SaveBuyItem(string itemId) {

        var result = false;
        StartCoroutine(SaveBuyItem(delegate (bool value) {
            result = value;
        }, itemId, true));
    }
    /// <summary>
    /// Reports a purchased item to the server by its ID. Success is any reply that is "ok" or
    /// parses as JSON; a failed request or unparsable content reports false.
    /// </summary>
    public IEnumerator SaveBuyItem(Action<bool> Result, string itemName, bool loading) {
        string url = string.Concat(LocalDB.UrlBody, "/", saveBuyItem_UrlSupplement, "/", getDeviceID());

        var Field = new Dictionary<string, string>() {
            {"token", LocalDB.Token},
            {"item_id", itemName},
        };

        string SaveBuyItemResult = string.Empty;
        yield return StartCoroutine(OveralCorountine(Field, value => SaveBuyItemResult = value, requestMethode.post, url, loading));
        print(SaveBuyItemResult);

        if (SaveBuyItemResult == "ok") {
            Result.Invoke(true);
            yield break;
        }
        if (!string.IsNullOrEmpty(SaveBuyItemResult)) {
            try {
                var RecivedMassage = JSON.Parse(SaveBuyItemResult);
                // Result is invoked before the print, so the callback runs even if logging is
                // slow, and an exception thrown inside the callback lands in the catch below and
                // calls Result a second time with false.
                Result.Invoke(true);
                print(RecivedMassage.ToString());
            } catch (Exception e) {
                Debug.Log(e.Message);
                Result.Invoke(false);
            }
        } else {
            Result.Invoke(false);
        }
    }

    /// <summary>
    /// Returns the list of items this player has bought, as JSON text. Empty content gives "ok" and
    /// failure gives an empty string.
    /// </summary>
    public IEnumerator GetPlayerShopList(Action<string> Result, bool loading) {
        string url = string.Concat(LocalDB.UrlBody, "/", getShoppingListUser_UrlSupplement, "/", getDeviceID());
        var Field = new Dictionary<string, string>() {
            {"token", LocalDB.Token}
        };

        string getUserShoppingList = string.Empty;
        yield return StartCoroutine(OveralCorountine(Field, value => getUserShoppingList = value, requestMethode.post, url, loading));
        print(getUserShoppingList);

        if (getUserShoppingList == "ok") {
            Result.Invoke(getUserShoppingList);
            yield break;
        }

        if (!string.IsNullOrEmpty(getUserShoppingList)) {
            try {
                var RecivedMassage = JSON.Parse(getUserShoppingList);
                print(RecivedMassage.ToString());
                Result.Invoke(RecivedMassage.ToString());
            } catch (Exception e) {
                Debug.Log(e.Message);
                Result.Invoke(string.Empty);
            }
        } else {
            Result.Invoke(string.Empty);
        }
    }

    /// <summary>
    /// Fetches the in-app store list. The app version and build name are sent so the server can
    /// answer for this build. The result is JSON text, "ok" or an empty string.
    /// </summary>
    public IEnumerator GetInAppShopList(Action<string> Result, bool loading = true) {
        string url = string.Concat(LocalDB.UrlBody, "/", getShopList_UrlSupplement, "/", getDeviceID());
        var Field = new Dictionary<string, string>() {
            {"token", LocalDB.Token},
            {"app_version", LocalDB.AppVersion.ToString()},
            {"build_name", LocalDB.BuildName}
        };

        string GetInAppListResult = string.Empty;
        yield return StartCoroutine(OveralCorountine(Field, value => GetInAppListResult = value, requestMethode.post, url, loading));
        if (GetInAppListResult == "ok") {
            Result.Invoke(GetInAppListResult);
            yield break;
        }

        if (!string.IsNullOrEmpty(GetInAppListResult)) {
            try {
                var RecivedMassage = JSON.Parse(GetInAppListResult);
                Result.Invoke(RecivedMassage.ToString());
            } catch (Exception e) {
                Debug.Log(e.Message);
                Result.Invoke(string.Empty);
            }
        } else {
            Result.Invoke(string.Empty);
        }
    }

    /// <summary>
    /// Gets a share token for this player. Unlike the other getters, Result receives the original
    /// reply text rather than the re-serialized parse, so formatting from the server is kept.
    /// </summary>
    public IEnumerator GetShareToken(Action<string> Result, bool loading) {
        string url = string.Concat(LocalDB.UrlBody, "/", getShaireToken_UrlSupplement, "/", getDeviceID());
        var Field = new Dictionary<string, string>() {
            {"token", LocalDB.Token}
        };

        string ShairTokenResult = string.Empty;
        yield return StartCoroutine(OveralCorountine(Field , value => ShairTokenResult = value  , requestMethode.post ,url,loading));
        print(ShairTokenResult);

        if (ShairTokenResult == "ok") {
            Result.Invoke(ShairTokenResult);
            yield break;
        }

        if (!string.IsNullOrEmpty(ShairTokenResult)) {
            try {
                JSONNode RecivedMassage = JSON.Parse(ShairTokenResult);
                print(RecivedMassage.ToString());
                Result.Invoke(ShairTokenResult);
                
            } catch (Exception e) {
                Debug.Log("GetShareToken : " + e.Message);
                Result.Invoke(string.Empty);
            }
        } else {
            Result.Invoke(string.Empty);
        }
    }

    /// <summary>
    /// Saves a new nickname and avatar index on the server. It reports true for "ok" or parsable
    /// content, and false otherwise. LocalDB.Username and PlayerAvatar are not changed here.
    /// </summary>
    public IEnumerator ChangeNickNameAndAvatarIndex(Action<bool> Result, string nickName,int avatarIndex, bool loading) {
        string url = string.Concat(LocalDB.UrlBody, "/", setNickname_UrlSupplement, "/", getDeviceID());

        var Field = new Dictionary<string, string>() {
            {"token", LocalDB.Token},
            {"nickname", nickName},
            {"icon_id", avatarIndex.ToString()}
        };

        string SetNickNameResult = string.Empty;
        yield return StartCoroutine(OveralCorountine(Field, value => SetNickNameResult = value, requestMethode.post, url, loading));

        if (SetNickNameResult == "ok") {
            Result.Invoke(true);
            yield break;
        }

        if (!string.IsNullOrEmpty(SetNickNameResult)) {
            try {
                var RecivedMassage = JSON.Parse(SetNickNameResult);
                Result.Invoke(true);
            } catch (Exception e) {
                Debug.Log(e.Message);
                Result.Invoke(false);
            }
        } else {
            Result.Invoke(false);
        }
    }
    /// <summary>
    /// Asks a group for help with one element, by element ID and group ID. It returns "ok", the
    /// content as JSON text, or an empty string on failure.
    /// </summary>
    public IEnumerator SendHelpRequest(Action<string> Result , string elemaID , string groupId,bool loading = true) {
        string url = string.Concat(LocalDB.UrlBody, "/", requestHelp_UrlSupplement, "/", getDeviceID());

        var Field = new Dictionary<string, string>() {
            {"token", LocalDB.Token},
            {"element_id", elemaID},
            {"id", groupId}
        };

        string GetHelpResult = string.Empty;
        yield return StartCoroutine(OveralCorountine(Field, value => GetHelpResult = value, requestMethode.post, url, loading));
        if (GetHelpResult == "ok") {
            Result.Invoke("ok");
            yield break;
        }

        if (!string.IsNullOrEmpty(GetHelpResult)) {
            try {
                var RecivedMassage = JSON.Parse(GetHelpResult);
                print(RecivedMassage.ToString());
                Result.Invoke(RecivedMassage.ToString());
            } catch (Exception e) {
                Debug.Log(e.Message);
                Result.Invoke(string.Empty);
            }
        } else {
            Result.Invoke(string.Empty);
        }
    }
    /// <summary>
    /// Accepts a help request by its ID. Result handling matches SendHelpRequest.
    /// </summary>
    public IEnumerator AcceptHelp(Action<string> Result , string requestHelpId , bool loading = true) {
        string url = string.Concat(LocalDB.UrlBody, "/", acceptHelp_UrlSupplement, "/", getDeviceID());

        var Field = new Dictionary<string, string>() {
            {"token", LocalDB.Token},
            {"id", requestHelpId}
        };

        string AcceptHelpResult = string.Empty;
        yield return StartCoroutine(OveralCorountine(Field, value => AcceptHelpResult = value, requestMethode.post, url, loading));

        if (AcceptHelpResult == "ok") {
            Result.Invoke("ok");
            yield break;
        }
        if (!string.IsNullOrEmpty(AcceptHelpResult)) {
            try {
                var RecivedMassage = JSON.Parse(AcceptHelpResult);
                print(RecivedMassage.ToString());
                Result.Invoke(RecivedMassage.ToString());
            } catch (Exception e) {
                Debug.Log(e.Message);
                Result.Invoke(string.Empty);
            }
        } else {
            Result.Invoke(string.Empty);
        }
    }
    /// <summary>
    /// Removes a help request by its ID. The loading screen is always shown here, because true is
    /// passed directly. Success is "ok" or parsable content.
    /// </summary>
    public IEnumerator RemoveHelp(Action<bool> Result , string request_id) {
        string url = string.Concat(LocalDB.UrlBody, "/", removeHelp_UrlSupplement, "/", getDeviceID());

        var Field = new Dictionary<string, string>() {
            {"token", LocalDB.Token},
            {"id", request_id}
        };
        string RemoveResult = string.Empty;
        yield return StartCoroutine(OveralCorountine(Field, value => RemoveResult = value, requestMethode.post, url, true));
        print(RemoveResult);

        if (RemoveResult == "ok") {
            Result.Invoke(true);
            yield break;
        }
        if (!string.IsNullOrEmpty(RemoveResult)) {
            try {
                var RecivedMassage = JSON.Parse(RemoveResult);
                // As in SaveBuyItem, the callback runs before the print, so an exception in the
                // callback leads to a second call of Result with false.
                Result.Invoke(true);
                 print(RecivedMassage.ToString());
            } catch (Exception e) {
                Debug.Log(e.Message);
                Result.Invoke(false);
            }
        } else {
            Result.Invoke(false);
        }
    }

    /// <summary>
    /// Does not clear any local data. It only uploads the current game info through
    /// SetPlayerGameInfo and forwards that method's success flag, so without a token it reports
    /// false.
    /// </summary>
    public IEnumerator Logout(Action<bool> Succsusful , bool loading) {
        bool SetScoreResult = false;
        yield return StartCoroutine(SetPlayerGameInfo(
            (value) =>
            {
                SetScoreResult = value;
            }, loading));
        if(SetScoreResult){  Succsusful(true); }  else  {  Succsusful(false); }
    }
    /// <summary>
    /// Shared request pipeline used by every method above. It sends Fields to url with the chosen
    /// method and unwraps the reply envelope {"result": ..., "content": ...}. Result gets null on
    /// any error, the "result" value (normally "ok") when the content is empty or unparsable, and
    /// otherwise the content re-serialized as JSON. If "result" is neither "error" nor "ok", Result
    /// is never invoked. The loading screen is shown only when loading is true and is hidden again
    /// at the end.
    /// </summary>
    public IEnumerator OveralCorountine(Dictionary<string, string> Fields,
        Action<string> Result,
        requestMethode requestMethode,
        string url,
        bool loading,
        bool? showCustomError = null) {
       
            // Show and Hide are paired only through the loading flag. A coroutine stopped in the
            // middle, for example by OnDestroy, leaves the loading screen visible.
            if (loading) {
                MainLoading.Instance.Show();
            }

            string fieldsList = string.Empty;
            foreach (var Field in Fields) {
                fieldsList = string.Concat(fieldsList, (Field.Key), "   :   ", (Field.Value), " \n");
            }

        // NewWebRequest receives this component so it can run its own coroutines on it.
        // SendRequest_Post or SendRequest_Get is chosen by the enum value, and any other value
        // sends nothing, in which case Errors and Result keep whatever NewWebRequest sets them to
        // at construction.
        NewWebRequest NewRequest = new NewWebRequest(url, Fields, this);
            if (requestMethode == requestMethode.post) {
                yield return StartCoroutine(NewRequest.SendRequest_Post());

            } else if (requestMethode == requestMethode.get) {
                yield return StartCoroutine(NewRequest.SendRequest_Get());
            }

            // Transport-level errors collected by NewWebRequest are logged. They are shown in the
            // message panel only when the caller asked for the loading screen, so background calls
            // with loading false fail silently.
            if (NewRequest.Errors.Count > 0) {
                foreach (GameText Error in NewRequest.Errors) {
                    print(Error.ToString());
                }

                if (loading) {
                MassagePanel.Instance.ShowTheseMassages(NewRequest.Errors);

                }
                Result.Invoke(null);
            }

            else {
                var Respond = NewRequest.Result;
                
            Debug.Log("Ads    ---- >>>> backend respond : " + Respond);

            JSONNode data;
            try {
                data = JSON.Parse(Respond);
            } catch (Exception e) {
                // A body that is not JSON (an error page) is answered as an error.
                Debug.Log(e.Message);
                data = new JSONObject();
                data["result"] = "error";
            }

                // Error replies are sorted into three kinds. A "name has already been taken"
                // validation message shows the repeated-name text. "Group not found." or "Group(s)
                // not found." shows nothing. Anything else shows the generic Oops message, again
                // only when loading is true.
                if (data["result"].Value == "error") {
                    var customError = false;
                    if (data["content"]["name"] != null) {
                        // content.name is read as an array of validation messages. Each entry is
                        // compared with the exact server sentence, so a reworded server message
                        // falls through to Oops.
                        for (var i = 0; i < data["content"]["name"].Count; i++) {
                            if (data["content"]["name"][i].Value == "The name has already been taken.") {
                                MassagePanel.Instance.ShowTheseMassages(GameText.NameRepetitive);
                                customError = true;
                            }
                        }
                    }

                    if (!customError) {
                        if (data["message"].Value == "Group not found." ||
                            data["message"].Value == "Group(s) not found.") {
                            customError = true;
                        }
                    }

                    if (!customError) {
                        if(loading)
                        MassagePanel.Instance.ShowTheseMassages(GameText.Oops);
                    }

                    Result.Invoke((null));
                } else if (data["result"].Value == "ok") {
                    try {
                        var RecivedMassage = JSON.Parse(data["content"].ToString());
                        if (data["content"].ToString() == "[]" ||
                            data["content"].ToString() == "\"\"") {
                            Result.Invoke(data["result"].Value);
                        } else {
                            Result.Invoke(RecivedMassage.ToString());
                        }
                    } catch (Exception) {
                        // Content that cannot be parsed as JSON on its own, for example a bare
                        // word, also collapses to the result word instead of failing the request.
                        Result.Invoke(data["result"].Value);
                    }
                }
            }


        // Hidden after Result has run, so the callback executes while the loading screen is still
        // up. Any screen the callback opens appears before the loader closes.
        if (loading) {
            MainLoading.Instance.Hide();
        }
    }
}
