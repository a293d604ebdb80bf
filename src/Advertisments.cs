/*
 * The game's own ad manager. CallGetAdd remembers who asked (type, goal, id), asks the server for an
 * ad of that type and hands the address it answers to WebViewController.ShowInnerAds. No ad (an
 * error or an empty answer) fails the request at once. WebViewController reports back through
 * InnerAds_HaveSeenComplete, InnerAds_Failed and ResetProperties; the first two raise
 * GameEventBroadCaster.OnAdsComplete for the pending request. AppGoesToBGByAds is set while an
 * image or video ad is up, so the back button and the pause handling leave it alone.
 */
using UnityEngine;
using SimpleJSON;

public class Advertisments : ParentMono
{
    public static Advertisments Instance { get; private set; }

    public WebViewController webViewController;

    public bool AppGoesToBGByAds;

    private bool hasPendingRequest;
    private EnumCollection.adsType requestedType;
    private EnumCollection.adsGoal requestedGoal;
    private int requestedId;

    private void Awake()
    {
        Instance = this;
    }

    public void CallGetAdd(EnumCollection.adsType type, EnumCollection.adsGoal goal, int id)
    {
        hasPendingRequest = true;
        requestedType = type;
        requestedGoal = goal;
        requestedId = id;
        StartCoroutine(ServerCommunications.Instanse.GetAdd(OnGetAddResult, type.ToString(), true));
    }

    /// <summary>
    /// The server's content holds the ad's address as "link"; "ok" means the content was empty.
    /// </summary>
    void OnGetAddResult(string result)
    {
        string url = string.Empty;
        if (!string.IsNullOrEmpty(result) && result != "ok")
            url = JSON.Parse(result)["link"].Value;

        if (string.IsNullOrEmpty(url))
        {
            InnerAds_Failed();
            return;
        }
        webViewController.ShowInnerAds(requestedType, url);
    }

    public void InnerAds_HaveSeenComplete()
    {
        if (hasPendingRequest)
            GameEventBroadCaster.OnAdsComplete(requestedType, requestedGoal, requestedId, true);
        ResetProperties();
    }

    public void InnerAds_Failed()
    {
        if (hasPendingRequest)
            GameEventBroadCaster.OnAdsComplete(requestedType, requestedGoal, requestedId, false);
        ResetProperties();
    }

    public void ResetProperties()
    {
        AppGoesToBGByAds = false;
        hasPendingRequest = false;
    }
}
