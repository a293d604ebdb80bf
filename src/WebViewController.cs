/*
 * Shows the game's own ads in one UniWebView at a time, choosing the layout and behaviour from the
 * ad type. CreateAndLoadWebView makes each view. DestroyWebView tears it down, stops this
 * component's timers, hides every footer panel and sets lastAds back to none. Banners fill a
 * 120-pixel strip and remove themselves after a countdown. Image and video ads fill most of the
 * screen and switch footer panels through ShowThisOnFooter. A video runs a countdown before
 * videoSeenComplete is set and the completion panel appears. AddSeenComplete and AdsCanceledByUser
 * send the result to the ad manager and destroy the view.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class WebViewController : ParentMono {
    public UniWebView webView;
    
    public GameObject webviewBG, completeParent, sliderParent, closeParent, ensurCancelParent;
    public Image adSlider;
    public Text counterText;
    /// <summary>
    /// Records the kind of ad currently loaded; the banner timer checks it before destroying the
    /// view.
    /// </summary>
    private EnumCollection.adsType lastAds;

    //IsComplate
    bool videoSeenComplete;
    #region va
    void Start() {
        webView = null;
    }
    #endregion
    /// <summary>
    /// Image and video mark AppGoesToBGByAds before loading, but banner does not; video always gets
    /// 30 seconds, and any other type is ignored.
    /// </summary>
    public void ShowInnerAds(EnumCollection.adsType addType, string url) {
        switch (addType) {
            case EnumCollection.adsType.banner: ShowBanner(url); break;
            case EnumCollection.adsType.image:
            {
                Advertisments.Instance.AppGoesToBGByAds = true;
                    ShowImage(url); break;
                }
            case EnumCollection.adsType.video:
                {
                    Advertisments.Instance.AppGoesToBGByAds = true;
                    ShowVideo(url, 30); break;
                }
        }
    }

    /// <summary>
    /// Returns early while any view exists, so a banner never replaces an image, a video or another
    /// banner; at this point DestroyWebView only resets footers, background and lastAds.
    /// </summary>
    public void ShowBanner(string url, float adsTime = 20) {
        if (webView != null)
            return;
        DestroyWebView();
        lastAds = EnumCollection.adsType.banner;
        playVideo(false);
        // Full screen width, 120 pixels high, at the origin.
        LoadBanner(url, new Rect(0, 0, Screen.width, 120), adsTime);
    }

    public void LoadBanner(string URL, Rect rectSize, float adTime) {
        CreateAndLoadWebView(URL, rectSize);
        // The banner timer starts only after the page finishes loading, so load time is not
        // counted.
        webView.OnPageFinished += (view, statusCode, url) => {
            webView.Show(false, UniWebViewTransitionEdge.None, 0.4f);
            StartCoroutine(SetBannerSetting(adTime));
        };
        webView.OnKeyCodeReceived += (view, keyCode) => {
            if (keyCode == (int) AndroidKeyCode.KEYCODE_BACK) {
                Debug.Log("Back Button was clicked.");
            }
        };
    }

    IEnumerator SetBannerSetting(float adTime) {
        // Counts whole seconds, so a fractional time runs one extra wait: 2.5 waits at 2.5, 1.5
        // and 0.5, then stops at -0.5.
        while (adTime > 0) {
            yield return OneSecountWaite;
            adTime -= 1;
        }
        if (lastAds == EnumCollection.adsType.banner)
            DestroyWebView();
    }

    //image
    public void ShowImage(string url) {
        DestroyWebView();
        lastAds = EnumCollection.adsType.image;
        playVideo(false);
        // Height is the screen height divided by 1.15; for 1920 pixels that is about 1670.
        LoadImage(url, new Rect(0, 0, Screen.width, Screen.height / 1.15f));
    }

    public void LoadImage(string URL, Rect rectSize) {
        MainLoading.Instance.Show();
        CreateAndLoadWebView(URL, rectSize);
        // With back enabled the user can close the view; OnShouldClose then resets the ad manager,
        // destroys the view and returns true to allow the close.
        webView.SetBackButtonEnabled(true);
        webView.OnPageFinished += (view, statusCode, url) => {
            Advertisments.Instance.AppGoesToBGByAds = true;
            webView.Show(false, UniWebViewTransitionEdge.None, 0.4f);
            ShowThisOnFooter("close");
            MainLoading.Instance.Hide();
        };
        webView.OnShouldClose += (view) => {
            Advertisments.Instance.ResetProperties();
            DestroyWebView();
            return true;
        };
    }

    //video
    public void ShowVideo(string url, float adTime) {
        DestroyWebView();
        lastAds = EnumCollection.adsType.video;
        playVideo(true);
        LoadVideo(url, new Rect(0, 0, Screen.width, Screen.height / 1.15f), adTime);
    }

    public void LoadVideo(string URL, Rect rectSize, float adTime) {
        // Reset on every load so a completion from an earlier video does not carry over.
        videoSeenComplete = false;
        MainLoading.Instance.Show();
        StartCoroutine(MainLoading.Instance.autoDisable(6));
        CreateAndLoadWebView(URL, rectSize);
        // Back navigation is off for the video view; the back key goes to CloseVideo through the
        // key-code handler below instead.
        webView.SetBackButtonEnabled(false);
        webView.OnPageFinished += (view, statusCode, url) => {
            Advertisments.Instance.AppGoesToBGByAds = true;
            webView.Show(false, UniWebViewTransitionEdge.None, 0.4f);
            // The countdown starts only once the page has loaded.
            StartCoroutine(SetVideoSetting(adTime));
            MainLoading.Instance.Hide();
        };
        webView.OnKeyCodeReceived += (view, keyCode) => {
            if (keyCode == (int) AndroidKeyCode.KEYCODE_BACK) {
                Debug.LogError("inner video complete state : " + videoSeenComplete);
                CloseVideo();
                Debug.Log("Back Button was clicked.");
            }
        };
    }

    /// <summary>
    /// Does nothing once the video is complete. Before that it toggles: the first back press shows
    /// the cancel confirmation, and a second press while it is visible returns to the slider.
    /// </summary>
    public void CloseVideo() {
        if (!videoSeenComplete) {
            if (ensurCancelParent.activeSelf)
                ShowThisOnFooter("slider");
            else
                ShowThisOnFooter("ensurCancel");
        }
    }


    /// <summary>
    /// Steps by 0.1 every 0.1-second wait, about 300 steps for 30 seconds. At 29.9 the text reads
    /// 29 and the fill is about 0.997, falling to 0.
    /// </summary>
    IEnumerator SetVideoSetting(float adTime) {
        ShowThisOnFooter("slider");
        float counter = adTime;
        while (counter > 0) {
            counter -= 0.1f;
            counterText.text = ((int) counter).ToString();
            adSlider.fillAmount = counter / adTime;
            yield return ZeroPointOneWait;
        }
        //after complete
        videoSeenComplete = true;
        ShowThisOnFooter("complete");
    }

    //Helper method for creating WebView, and setting some default behaviour.
    private void CreateAndLoadWebView(string URL, Rect rectSize) {
        // Every load makes a new GameObject; only the most recent view is kept in webView.
        GameObject webViewGameObject = new GameObject(name: "UniWebView");
        webView = webViewGameObject.AddComponent<UniWebView>();
        webView.Frame = rectSize;
        webView.Load(URL);
    }

    /// <summary>
    /// Reports a completed view to the ad manager before tearing down.
    /// </summary>
    public void AddSeenComplete() {
        Advertisments.Instance.InnerAds_HaveSeenComplete();
        DestroyWebView();
    }

    /// <summary>
    /// Reports failure to the ad manager before tearing down.
    /// </summary>
    public void AdsCanceledByUser() {
        Advertisments.Instance.InnerAds_Failed();
        DestroyWebView();
    }

    /// <summary>
    /// Static settings that affect views created afterwards; banner and image pass false, video
    /// passes true.
    /// </summary>
    public void playVideo(bool playVideo) {
        UniWebView.SetAllowAutoPlay(playVideo);
        UniWebView.SetAllowInlinePlay(playVideo);
    }

    public void DestroyWebView() {
        // Stops the banner timer and the video countdown so neither acts on a removed view.
        StopAllCoroutines();
        if (webView != null) {
            webView.SetBackButtonEnabled(true);
            Destroy(webView.gameObject);
            webView = null;
        }
        ShowThisOnFooter("none");
        webviewBG.SetActive(false);
        lastAds = EnumCollection.adsType.none;
    }

    /// <summary>
    /// Hides every panel and the background first, so at most one panel shows; "none" or any
    /// unknown string leaves all hidden, and the background appears only with a panel.
    /// </summary>
    public void ShowThisOnFooter(string footertype) {
        webviewBG.SetActive(false);
        completeParent.SetActive(false);
        sliderParent.SetActive(false);
        closeParent.SetActive(false);
        ensurCancelParent.SetActive(false);
        switch (footertype) {
            case "slider": sliderParent.SetActive(true);
                webviewBG.SetActive(true); break;
            case "complete": completeParent.SetActive(true);
                webviewBG.SetActive(true); break;
            case "close": closeParent.SetActive(true);
                webviewBG.SetActive(true); break;
            case "ensurCancel": ensurCancelParent.SetActive(true);
                webviewBG.SetActive(true); break;
        }
    }
}
