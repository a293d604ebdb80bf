/*
 * Drives the group screen. It loads the player's group and lists its members with their open help
 * requests; a player with no group gets a search/create view with search results instead.
 * Fetching, searching, creating, leaving and joining first push the player's game info and stop if
 * that fails. Create, join, help request and accept actions reload the group through
 * CallGetMyGroups on a non-empty reply, which rebuilds the scroll list. The player's own accepted
 * help request is tracked so AddRecivedElemanToTable can claim its element onto a free grid tile.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using SimpleJSON;

public class MyGroup : ParentMono
{
    public GameObject SearchCreatePanel;
    public GameObject myGroupPanel;
    public LocalText myGroupName;
    public LocalText myGroupMemberCount;
    public LocalText myGroupCoins;
    public Image myGroupIcon;
    public Transform scrollContentParent;
    public GameObject groupMember;
    public GameObject groupPlayer;
    public GameObject helpRequestParent;
    public GameObject helpRequestAccepted;
    public LocalText helpRequestAcceped_By;
    public GameObject helpRequestIsPending;
    public Image helpRequestPending_Image;
    public Image helpRequestAccepted_Image;
    public InputField searchfield;
    /// <summary>
    /// Element id of the player's accepted help request; it is used when the received element is
    /// spawned.
    /// </summary>
    int helpRequestAccepted_ElemanId;
    /// <summary>
    /// Server id of that accepted request, sent when the element is claimed.
    /// </summary>
    string acceptedRequestId;
    public GameObject myGroupButton;
    public Toggle[] groupToggles;


    /// <summary>
    /// Assigned only by the first instance to be enabled; later instances leave it pointing at the
    /// first.
    /// </summary>
    public static MyGroup Instance { get; private set; }



    void OnEnable()
    {
        // Toggle icons are filled only on the first enable; each toggle's child image and
        // grandchild image both take the icon at the toggle's index.
        if(Instance == null)
        {
            Instance = this;
            for (int i = 0; i < groupToggles.Length; i++)
            {
                groupToggles[i].transform.GetChild(0).GetComponent<Image> ().sprite = GameContent.Instance.ReturnGroupIcon(i);
                groupToggles[i].transform.GetChild(0).GetChild(0).GetComponent<Image> ().sprite = GameContent.Instance.ReturnGroupIcon(i);
            }
        }

        // Resets the list content's world y to 0 and hides both panels until GetMyGroupInfo
        // decides which one to show.
        scrollContentParent.position = new Vector3(scrollContentParent.position.x, 0, scrollContentParent.position.z);
        SearchCreatePanel.SetActive(false);
        myGroupPanel.SetActive(false);
        CallGetMyGroups(false);
    }
    public void CallGetMyGroups(bool ShowGroupErrors)
    {
        StartCoroutine(GetMyGroupInfo(ShowGroupErrors));
    }

    IEnumerator GetMyGroupInfo(bool ShowGroupErrors)
    {
        bool SetScoreResult = false;
        // If pushing the game info fails, the group is not fetched and both panels stay hidden.
        yield return StartCoroutine(ServerCommunications.Instanse.SetPlayerGameInfo((value) => { SetScoreResult = value; }));
        if (!SetScoreResult)
            yield break;

        var result = string.Empty;
        yield return StartCoroutine(ServerCommunications.Instanse.GetMyGroupInfo((value) => { result = value; }, true, ShowGroupErrors));
        print(result);
        if (!string.IsNullOrEmpty(result))
        {
            print(result);
            try
            {
                var node = JSON.Parse(result);
                // The reply is an array and only its first group is used; an empty or malformed
                // reply throws into the catch, which treats the player as having no group.
                node = node[0];

                MakeGroupPlayersList(node["pivot"]["player_id"],node["players"].AsArray, node["requests"].AsArray);

                CheckForMyHelpState(node["pivot"]["player_id"],node["requests"].AsArray);
                // Name, id and icon index are cached in LocalDB; CallRequestHelp checks the id and
                // the main panel checks the name.
                LocalDB.myGroupName = node["name"];
                LocalDB.myGroupId = node["pivot"]["group_id"];
                LocalDB.myGroupIconIndex = node["icon_id"].AsInt;
                myGroupCoins.SetDirectText(EnumCollection.GameText.None, DoubleToSimple(node["coin"].AsDouble));
                myGroupMemberCount.SetDirectText(EnumCollection.GameText.None , node["players"].Count.ToString());
                myGroupName.SetDirectText(EnumCollection.GameText.None , LocalDB.myGroupName);
                myGroupIcon.sprite = GameContent.Instance.ReturnGroupIcon(LocalDB.myGroupIconIndex);


                SearchCreatePanel.SetActive(false);
                myGroupPanel.SetActive(true);
                myGroupButton.SetActive(true);
                GameEventBroadCaster.OnUIChanged(EnumCollection.UIElement.groupUpdate);
            }
            catch
            {

                SearchCreatePanel.SetActive(true);
                myGroupPanel.SetActive(false);
                myGroupButton.SetActive(false);
                // A player without a group sees search results for whatever the search field
                // currently holds.
                CallSearchGroup(searchfield);
            }

        }
        else
        {

            SearchCreatePanel.SetActive(true);
            myGroupPanel.SetActive(false);
            myGroupButton.SetActive(false);
            CallSearchGroup(searchfield);
        }

    }

    /// <summary>
    /// Only the first request whose player_id equals the player's id decides the view: "Pending"
    /// shows the waiting view, any other status shows the accepted view with who accepted it, and
    /// with no such request the request-help view is shown.
    /// </summary>
    void CheckForMyHelpState(string playerId, JSONArray requests)
    {

        for (int i = 0; i < requests.Count; i++)
        {
            if (requests[i]["player_id"].Value == playerId)
            {
                if (requests[i]["status"].Value == "Pending")
                {
                    HelpRequestIsPending(requests[i]["element_id"].AsInt);
                }
                else
                {
                    HelprequestAccepted(requests[i]["element_id"].AsInt, requests[i]["accept_by"], requests[i]["id"]);
                }
                return;
            }
        }
        HelpRequestParent();

        
        

    }
    void HelpRequestIsPending(int elemanId)
    {
        helpRequestIsPending.SetActive(true);
        helpRequestAccepted.SetActive(false);
        helpRequestParent.SetActive(false);
        helpRequestPending_Image.sprite = GameContent.Instance.ReturnCarSprite(elemanId);
       
    }
    void HelprequestAccepted(int elemanId,string acceptedBy,string requestID)
    {
        helpRequestIsPending.SetActive(false);
        helpRequestAccepted.SetActive(true);
        helpRequestParent.SetActive(false);
        helpRequestAcceped_By.SetDirectText(EnumCollection.GameText.None, acceptedBy);
        helpRequestAccepted_Image.sprite = GameContent.Instance.ReturnCarSprite(elemanId);
        helpRequestAccepted_ElemanId = elemanId;
        // Kept for RemoveHelpRequest, which sends this id and spawns this element.
        acceptedRequestId = requestID;

    }

    private void HelpRequestParent()
    {
        helpRequestIsPending.SetActive(false);
        helpRequestAccepted.SetActive(false);
        helpRequestParent.SetActive(true);
    }

    /// <summary>
    /// Builds one row per member. A row carries the id and element of that member's first pending
    /// request, but the player's own row never gets one; rows without a request get an empty id and
    /// 0.
    /// </summary>
    private void MakeGroupPlayersList(string myPlayerId,JSONArray players, JSONArray requests)
    {
        RemoveList();
        for (int i = 0; i < players.Count; i++)
        {
            var clone = Instantiate(groupPlayer);
            clone.transform.SetParent(scrollContentParent);
            clone.transform.localScale = Vector3.one;
            string requestID = string.Empty;
            int requestValue = 0;
            string eachPlayerId = players[i]["pivot"]["player_id"];
            string eachPlayerCoin = players[i]["coin"];
            if (requests != null)
            {
                for (int j = 0; j < requests.Count; j++)
                {
                    if (eachPlayerId == requests[j]["player_id"].Value &&
                        requests[j]["status"].Value == "Pending" &&
                        eachPlayerId != myPlayerId)
                    {
                        requestID = requests[j]["id"];
                        requestValue = requests[j]["element_id"].AsInt;
                        break;
                    }
                }
            }

            clone.GetComponent<GroupPlayer>().SetInfo(players[i], eachPlayerCoin, requestID,requestValue);
        }
    }

    public void CallSearchGroup(InputField searchInput)
    {
        StartCoroutine(SearchGroup(searchInput.text));
    }

    IEnumerator SearchGroup(string groupName)
    {
        bool SetScoreResult = false;
        yield return StartCoroutine(ServerCommunications.Instanse.SetPlayerGameInfo((value) => { SetScoreResult = value; }));
        if (!SetScoreResult)
            yield break;
        var result = string.Empty;
        // Searches the "name" field with the raw typed text.
        yield return StartCoroutine(ServerCommunications.Instanse.SearchGroups((value) => { result = value; }, "name", groupName, true, true));
        if (!string.IsNullOrEmpty(result))
        {
            print(result);
            try
            {
                var node = JSON.Parse(result);
                AddThisToList(node);
            }
            catch
            {
                print("can't parse searcg group result");
            }

        }
    }

    void AddThisToList(JSONNode node)
    {
        RemoveList();
        for (int i = 0; i < node.Count; i++)
        {
            var clone = Instantiate(groupMember);

            var cloneTransform = clone.transform;
            cloneTransform.SetParent(scrollContentParent);
            // Each row is placed at the content's world position with unit scale.
            cloneTransform.position = scrollContentParent.position;
            cloneTransform.localScale = Vector3.one;
            cloneTransform.GetComponent<GroupMember>().SetInfo(node[i],true);
        }
    }
    void RemoveList()
    {
        for (int i = 0; i < scrollContentParent.childCount; i++)
        {
            // Destroy takes effect after the frame, so the count does not shrink during the loop
            // and every row is removed.
            Destroy(scrollContentParent.GetChild(i).gameObject);
        }
    }
    public void CallCreateGroup(InputField groupName)
    {
        StartCoroutine(CreateGroup(groupName.text));
    }

    IEnumerator CreateGroup(string groupName)
    {
        bool SetScoreResult = false;
        yield return StartCoroutine(ServerCommunications.Instanse.SetPlayerGameInfo((value) => { SetScoreResult = value; }));
        if (!SetScoreResult)
            yield break;
        var result = string.Empty;
        // The icon index comes from the first toggle that is on.
        var groupIcon = ReturnGroupToogles();
        print("groupIcon"+ groupIcon);
        yield return StartCoroutine(ServerCommunications.Instanse.CreateGroup((value) => { result = value; }, groupName , groupIcon));
        if (!string.IsNullOrEmpty(result))
        {
            print(result);
            try
            {
                // The parsed node is not read: a reply that fails to parse shows the search/create
                // view, and one that parses reloads the group.
                var node = JSON.Parse(result);
                RemoveList();
                CallGetMyGroups(false);
            }
            catch
            {

                SearchCreatePanel.SetActive(true);
                myGroupPanel.SetActive(false);
            }

        }
        else
        {

            SearchCreatePanel.SetActive(true);
            myGroupPanel.SetActive(false);
        }

    }
    public void CallLeaveMyGroups()
    {
        StartCoroutine(LeaveGroup());
    }
    IEnumerator LeaveGroup()
    {
        bool SetScoreResult = false;
        yield return StartCoroutine(ServerCommunications.Instanse.SetPlayerGameInfo((value) => { SetScoreResult = value; }));
        if (!SetScoreResult)
            yield break;
        var result = string.Empty;
        yield return StartCoroutine(ServerCommunications.Instanse.LeaveGroup((value) => { result = value; },LocalDB.myGroupId));
        if (!string.IsNullOrEmpty(result))
        {
            print(result); 
            // Leaving clears the cached group fields, so CallRequestHelp does nothing until a
            // group is joined again.
            LocalDB.myGroupName = string.Empty;
            LocalDB.myGroupIconIndex = 0;
            LocalDB.myGroupId = string.Empty;
            RemoveList();
            SearchCreatePanel.SetActive(true);
            myGroupPanel.SetActive(false);
            myGroupButton.SetActive(false);

        }
    }

    public void CallJoinMyGroups(string groupID)
    {
        StartCoroutine(JoinGroup(groupID));
    }
    IEnumerator JoinGroup(string groupID)
    {
        bool SetScoreResult = false;
        yield return StartCoroutine(ServerCommunications.Instanse.SetPlayerGameInfo((value) => { SetScoreResult = value; }));
        if (!SetScoreResult)
            yield break;
        var result = string.Empty;
        yield return StartCoroutine(ServerCommunications.Instanse.JoinGroup((value) => { result = value; }, groupID));
        if (!string.IsNullOrEmpty(result))
        {
            print(result);
            RemoveList();
            CallGetMyGroups(false);

        }
    }
    public void CallRequestHelp(int elemanId)
    {
        // No help request is sent without a cached group id.
        if (string.IsNullOrEmpty( LocalDB.myGroupId))
        {
            return;
        }
        StartCoroutine(RequestHelp(elemanId));
    }

    IEnumerator RequestHelp(int elemanId)
    {
        var result = string.Empty;
        yield return StartCoroutine(ServerCommunications.Instanse.SendHelpRequest((value) => { result = value; }, elemanId.ToString(), LocalDB.myGroupId));
        if (!string.IsNullOrEmpty(result))
        {
            print(result);
            RemoveList();
            CallGetMyGroups(false);

        }
    }

    public void AcceptHelpClicked(string requestHelpId)
    {
        StartCoroutine(AcceptHelp(requestHelpId));
    }

    IEnumerator AcceptHelp(string requestHelpId)
    {
        var result = string.Empty;
        yield return StartCoroutine(ServerCommunications.Instanse.AcceptHelp((value) => { result = value; }, requestHelpId));
        if (!string.IsNullOrEmpty(result))
        {
            // The local help count is raised only on a non-empty reply.
            LocalDB.AddToHelpCount();
            print(result);
            RemoveList();
            CallGetMyGroups(false);

        }
    }

    IEnumerator RemoveHelpRequest()
    {
        // The element needs a free grid tile; without one, the not-enough-space panel opens and
        // the server is not called.
        var freeTile = GrideManager.Instance.ReturnFreeTile();
        if (freeTile == null)
        {
            PanelNavigator.Instansce.ShowThisPanel(EnumCollection.PanelType.NotEnoghSpace);
            yield break;

        }
        // The tile is marked preserved while the server call runs, and the mark is cleared on both
        // success and failure.
        freeTile.SetPreserveState(true);
        bool result = false;
        yield return StartCoroutine(ServerCommunications.Instanse.RemoveHelp((value) => { result = value; }, acceptedRequestId));
        if (result)
        {
            freeTile.SetPreserveState(false);
            print(result);
            var tilePos = freeTile.transform.position;
            // The spawn position is the tile position moved 0.1 toward negative z.
            tilePos.z -= 0.1f;
            // On success, the received element is spawned directly onto the tile as a shopping
            // box, the request-help view is restored and the group is reloaded.
            BoxSpawner.Instance.SpawnThisElemanDirect_InPos(freeTile,helpRequestAccepted_ElemanId,tilePos,false,EnumCollection.boxType.shopping);
            HelpRequestParent();
            RemoveList();
            CallGetMyGroups(false);

        }
        else
        {
            freeTile.SetPreserveState(false);
        }
    }
    public void AddRecivedElemanToTable()
    {
        StartCoroutine(RemoveHelpRequest());
    }
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Back acts only while the loading overlay is up: it closes the panel and stops the
            // coroutines of both this object and ServerCommunications, abandoning the pending
            // request.
            if (MainLoading.Instance.IsLoadingActive())
            {
                ApplicationMethods.Instance.ClosePanelByBack();
                StopAllCoroutines();
                ServerCommunications.Instanse.StopAllCoroutines();
            }
        }
    }

    /// <summary>
    /// Toggles off, on, on return 1; with none on, the result is 0.
    /// </summary>
    public int ReturnGroupToogles()
    {
        for (int i = 0; i < groupToggles.Length; i++)
        {
            if (groupToggles[i].isOn)
                return i;
        }
        return 0;
    }
}
