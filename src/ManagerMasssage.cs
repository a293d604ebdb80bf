/*
 * Shows one server-sent announcement once the tutorial has reached the BuyElemanSpecials step.
 * After the server call stores the raw JSON in LocalDB.ManagerMassage, the first unseen entry
 * matching the running app version and OS is picked, and its text, image or video view is shown.
 * The picked index and id are kept in fields so the link, video and watched buttons all act on
 * that same entry. Marking it watched writes a PlayerPrefs key that stops it from being picked
 * again.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

public class ManagerMasssage : ParentMono
{
    public GameObject ShowVodeoButton;
    public GameObject parent;
    public GameObject ImageParent;
    public GameObject VideoParent;
    public GameObject TextParent;
    public GameObject LinkButton;
    public Text Message;
    public OnlineImage onlineImage;
    int selectedMessage = -1;
    string selectedMsgID = string.Empty;
    string currentMessageContent = string.Empty;
    // Use this for initialization
    void Start()
    {

        if (LocalDB.ReturnGuidIndex() < (int)EnumCollection.GuidIndex.BuyElemanSpecials) {
            return;
        }
        
        StartCoroutine(ChechForManagerMassage(false));
    }
    IEnumerator ChechForManagerMassage(bool showLoading)
    {
        bool result = false;
        // Waits for the server coroutine to finish; it reports success through the callback before
        // the flag is read.
        yield return StartCoroutine(ServerCommunications.Instanse.ManagerMSGCaller((value) => { result = value; },showLoading));
        if (result)
        {
            HandleManagerMassage();
        }
        else
        {
            Debug.Log("MESSAGE RESULT IS FALSE ");
        }
    }

    private void HandleManagerMassage()
    {
        var onApp =Application.version;
        var onPlatform = LocalDB.os;
        if (LocalDB.ManagerMassage == null )
        {
            Debug.Log("Manager Massage IS NULL");
            return;
        }
        // A payload shorter than 10 characters is treated as holding no message.
        if(LocalDB.ManagerMassage.Length < 10)
        {
            return;
        }
        JSONNode node = JSON.Parse(LocalDB.ManagerMassage);
        selectedMessage = -1;
        Debug.Log(node.Count);
        for (int i = 0; i < node.Count; i++)
        {
            Debug.Log(node[i]);
            // Updated on every pass, so after the break it holds the selected entry; this is the
            // value currentMessageWatched archives.
            currentMessageContent= node[i];
            // An entry is a candidate only if no archive key exists for its id and its serialized
            // form is longer than 20 characters; the first candidate whose app_version and os both
            // match wins.
            if (!PlayerPrefs.HasKey("MessageArchive" + node[i]["id"])  && node[i].ToString().Length > 20)
            {

                if (onApp == node[i]["version"]["app_version"] && onPlatform == node[i]["version"]["os"])
                {
                    selectedMessage = i;
                    selectedMsgID = node[i]["id"];
                    break;
                }
                else
                    Debug.Log("MESSAGE REJECTED : " + i.ToString() + node[i]["version"]["app_version"] + node[i]["version"]["os"]);

            }
        }

        if (selectedMessage < 0)
        {
            return;
        }

        parent.SetActive(true);
        node = node[selectedMessage];
        if (node["message"] != null)
        {
            TextParent.SetActive(true);
            var sortedLines = ReturnSortedLines(node["message"].Value, 5, false);
            Message.text = $"{Fa.faConvert(sortedLines)}";
        }
        if (node["type"].Value == "Only Text")
        {
            ImageParent.SetActive(false);
            VideoParent.SetActive(false);
        }
        else if (node["type"].Value == "Image")
        {
            // An image entry without a link hides the whole panel instead of showing an empty
            // view.
            if (node["link"] == null || string.IsNullOrEmpty(node["link"].Value))
            {
                parent.SetActive(false);
                return;
            }
            ImageParent.SetActive(true);
            VideoParent.SetActive(false);
            TextParent.SetActive(false);
            onlineImage.DownloadAndShowImage(node["link"].Value);
        }
        else if (node["type"].Value == "Video")
        {
            // A video entry without a link also hides the whole panel.
            if (node["link"] == null || string.IsNullOrEmpty(node["link"].Value))
            {
                parent.SetActive(false);
                return;
            }
            ImageParent.SetActive(false);
            VideoParent.SetActive(true);
            TextParent.SetActive(false);
        }

    }
    public void OpenSiteClicked()
    {
        JSONNode node = JSON.Parse(LocalDB.ManagerMassage);
        // With no selected entry, the link is read from the root node.
        if (selectedMessage >= 0)
            node = node[selectedMessage];
        Application.OpenURL(node["link"].Value);
    }

    public void PlayVideoClicked()
    {
        JSONNode node = JSON.Parse(LocalDB.ManagerMassage);
        if (selectedMessage >= 0)
            node = node[selectedMessage];
        Handheld.PlayFullScreenMovie(node["link"].Value, Color.black, FullScreenMovieControlMode.Full);
    }
    public void currentMessageWatched()
    {
        if (selectedMessage >= 0)
            PlayerPrefs.SetString("MessageArchive" + selectedMsgID, currentMessageContent);
        else
            Debug.Log("message id is null");
            
    }

    
}
