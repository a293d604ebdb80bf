/*
 * A stand-in for the web-view plug-in (UniWebView), with only what the game calls. There is no
 * native view: Load fetches the page over HTTP in the background, and Update raises OnPageFinished
 * on the main thread once the answer is in (a failed fetch raises nothing). Show marks the view as
 * shown. While it is shown, the back key (Escape) is passed to OnKeyCodeReceived as KEYCODE_BACK
 * and, with the back button enabled, asks OnShouldClose (no handler: yes) and hides the view.
 * PageText and Shown let the tests see what the view holds.
 */
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

public enum AndroidKeyCode
{
    KEYCODE_BACK = 4
}

public class UniWebView : MonoBehaviour
{
    public delegate void PageFinishedHandler(UniWebView webView, int statusCode, string url);
    public delegate void KeyCodeReceivedHandler(UniWebView webView, int keyCode);
    public delegate bool ShouldCloseHandler(UniWebView webView);

    public event PageFinishedHandler OnPageFinished;
    public event KeyCodeReceivedHandler OnKeyCodeReceived;
    public event ShouldCloseHandler OnShouldClose;

    static readonly HttpClient http = new HttpClient();

    public static bool AllowAutoPlay { get; private set; }
    public static bool AllowInlinePlay { get; private set; }

    public Rect Frame { get; set; }
    public string Url { get; private set; }
    public string PageText { get; private set; }
    public bool Shown { get; private set; }

    bool backButtonEnabled = true;
    Task<(int status, string text)> loading;

    public static void SetAllowAutoPlay(bool flag)
    {
        AllowAutoPlay = flag;
    }

    public static void SetAllowInlinePlay(bool flag)
    {
        AllowInlinePlay = flag;
    }

    public void Load(string url)
    {
        Url = url;
        PageText = null;
        loading = Fetch(url);
    }

    static async Task<(int status, string text)> Fetch(string url)
    {
        using (HttpResponseMessage response = await http.GetAsync(url))
            return ((int) response.StatusCode, await response.Content.ReadAsStringAsync());
    }

    public void Show(bool fade, UniWebViewTransitionEdge edge, float duration)
    {
        Shown = true;
    }

    public void SetBackButtonEnabled(bool enabled)
    {
        backButtonEnabled = enabled;
    }

    void Update()
    {
        if (loading != null && loading.IsCompleted)
        {
            var done = loading;
            loading = null;
            if (done.IsCompletedSuccessfully)
            {
                PageText = done.Result.text;
                if (OnPageFinished != null)
                    OnPageFinished(this, done.Result.status, Url);
            }
        }

        if (Shown && Input.GetKeyDown(KeyCode.Escape))
        {
            if (OnKeyCodeReceived != null)
                OnKeyCodeReceived(this, (int) AndroidKeyCode.KEYCODE_BACK);
            if (backButtonEnabled && (OnShouldClose == null || OnShouldClose(this)))
                Shown = false;
        }
    }
}
