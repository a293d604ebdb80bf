/*
 * Tracks when the app leaves and returns to the foreground and turns the time away into coins.
 * AppGoesToBackground runs on pause, on quit and from the Quit button, and stamps the UTC time
 * into LocalDB.LastPauseTime and raises LocalDB.ApplicationGoesToBG. AppReturnFromBackground runs
 * on focus and from Start. It clears that flag so each absence is paid once, then passes the
 * seconds away to GrideManager, to LocalDB's background coin process and, while double production
 * lasts, to a direct coin grant. The class also routes the back button, quitting, URL opening and
 * scene loading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class ApplicationMethods : ParentMono {

    public Text debugText;

    public System.TimeSpan timeDifference;
    public System.DateTime pauseDateTime;
    public System.DateTime lastSavedTimeAndDate;

    /// <summary>
    /// Game time before which no new notification title is prepared; it is pushed 5 seconds ahead
    /// each time one is.
    /// </summary>
    private float nextLocalNotificationSetTime;

    private void Awake()
    {
        Instance = this;
        LocalNotification.Instance.CancellAllNotifications();

    }

    public static ApplicationMethods Instance
    {
        get;
        private set;
    }


    AsyncOperation Async;

    /// <summary>
    /// In the entry scene only the time scale is reset. Elsewhere the return pass also runs at
    /// start-up, so a cold launch is paid for the time closed, using the flag left by the last
    /// quit.
    /// </summary>
    IEnumerator Start()
    {
        if (SceneManager.GetActiveScene().name != "entry")
        {
            LocalDB.LastShowsAdOnOpenShop = System.DateTime.UtcNow.ToString();
            yield return ZeroPointOneWait;
            AppReturnFromBackground();
        }
        else
            Time.timeScale = 1;

    }

    private void Update()
    {
        // In Unity, Escape also reports the Android back button. Back is ignored while an ad has
        // sent the app to the background or the loading screen is up.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!Advertisments.Instance.AppGoesToBGByAds && !MainLoading.Instance.IsLoadingActive())
            {
                ClosePanelByBack();
            }
        }
    } //Update


    /// <summary>
    /// In the main scene back works in two steps: it first closes any open panel or loading screen,
    /// and only when nothing is open does it show the exit panel.
    /// </summary>
    public void ClosePanelByBack()
    {
        if (SceneManager.GetActiveScene().name != "main")
            return;

        if (PanelNavigator.Instansce.IsAnyPanelActive() || MainLoading.Instance.IsLoadingActive())
        {
            MainLoading.Instance.Hide();
            PanelNavigator.Instansce.DeactiveAllPanels();
        }
        else
        {
            print(Time.time + ";;;;" );
            PanelNavigator.Instansce.ShowThisPanel(EnumCollection.PanelType.ExitPanel);
        }
    }


    public void Quit()
    {
        // The pause time is saved first so the next launch can count the time spent closed.
        AppGoesToBackground();

        StartCoroutine(QuiteGame());
    }

    IEnumerator QuiteGame()
    {
        // Quitting waits until the end of this frame and one more frame.
        yield return new WaitForEndOfFrame();
        yield return null;
        Application.Quit();
    }


    public void OpenNewVersionURL()
    {
        Application.OpenURL(LocalDB.NewAppVersioURL);
    }

    public void OpenThisUrl(string url)
    {
        Application.OpenURL(url);
    }



    public void LoadThisLevel(string levelName)
    {
        StartCoroutine(loadAsync(levelName));
    }
    /// <summary>
    /// The loading screen is shown a full second before the scene load starts; Async keeps the
    /// running operation.
    /// </summary>
    IEnumerator loadAsync(string levelName)
    {
        MainLoading.Instance.Show();
        yield return new WaitForSeconds(1f);
        Async = SceneManager.LoadSceneAsync(levelName);
        yield return Async;
    }

    private void OnApplicationPause(bool pause)
    {
        print(LocalDB.LastPauseTime);
        if (pause)
        {
            AppGoesToBackground();
        }

    }

    private void OnApplicationQuit()
    {
        print(LocalDB.LastPauseTime);
        AppGoesToBackground();
    }

    /// <summary>
    /// Focus can arrive more than once per resume; repeat calls stop at the ApplicationGoesToBG
    /// check.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            AppReturnFromBackground();
        }
    }


    public void AppGoesToBackground()
    {
        // The entry scene never records a pause, so returning to it grants nothing either.
        if (SceneManager.GetActiveScene().name == "entry")
            return;

        try
        {
            float delayTime = 0f;
            // The inner try keeps a failure in the notification block from stopping the pause time
            // from being saved below.
            try
            {
                delayTime = GrideManager.Instance.GameTotalFreeTiles() * 10;
                if (debugText.text != null)
                    debugText.text += "delay time" + delayTime + " AppGoesToBGByAds : " + Advertisments.Instance.AppGoesToBGByAds + " AppGoedToBGByShaire : " + Shair.Instance.AppGoedToBGByShaire + "\n";

                // A title is prepared only when the grid has free tiles, the guide index is at
                // least 8, neither an ad nor a share caused the trip, and the 5 second throttle
                // has passed.
                if (delayTime > 0 && LocalDB.ReturnGuidIndex() >= (int)EnumCollection.GuidIndex.BuyElemanSpecials && !Advertisments.Instance.AppGoesToBGByAds && !Shair.Instance.AppGoedToBGByShaire && nextLocalNotificationSetTime < Time.time)
                {
                    string Title = Localization.Instance.ReturnDescription(EnumCollection.GameText.get_1000_second_gitf);
                    string rewardCoin = DoubleToSimple(LocalDB.ReturnCoinPerSecound_Double() * 1000);
                    Title = Title.Replace("***", rewardCoin);
                    nextLocalNotificationSetTime = Time.time + 5;

                }
            }
            catch
            { }

            // The field and the stored string hold the same UTC instant; AppReturnFromBackground
            // measures the absence from the stored string.
            pauseDateTime = System.DateTime.UtcNow;
            lastSavedTimeAndDate = pauseDateTime;
            LocalDB.LastPauseTime = pauseDateTime.ToString();

            LocalDB.ApplicationGoesToBG = 1;

            if (debugText != null)
                debugText.text += "pausedTime" + LocalDB.LastPauseTime + "\n";
        }
        catch (System.Exception e)
        { print(e.Message); }
    } //app goes to background


    public void AppReturnFromBackground()
    {
        if (SceneManager.GetActiveScene().name == "entry")
            return;


        // With no recorded pause there is nothing to pay. Clearing the flag right after makes
        // later calls do nothing until the next pause.
        if (LocalDB.ApplicationGoesToBG == 0)
            return;

        LocalDB.ApplicationGoesToBG = 0;


        Shair.Instance.SetAppGoedToBGByShaireState(false);

        // The flag is already cleared here, so a return before guide index 8 gives up that
        // absence.
        if (LocalDB.ReturnGuidIndex() < (int)EnumCollection.GuidIndex.BuyElemanSpecials)
            return;


        // Any failure, such as an unparsable saved time, is printed and ends the reward pass.
        try
        {

            print("<<<<<<<<<<<<<<<<<< video time in second : " + LocalDB.DoubleProductionRemainTime().ToString() + "orginal return : " + LocalDB.LastPauseTime);

            int doubleTime = 0;
            string doubletime_registerTime = LocalDB.DoubleProductionRegisterTime();
           
              lastSavedTimeAndDate = System.DateTime.Parse(LocalDB.LastPauseTime);

            int doubleRemain = (int)LocalDB.DoubleProductionRemainTime();

            print("<><><><>" + doubletime_registerTime+ " remained double time : " + doubleRemain);

            // Seconds away are truncated to a whole number, so 125.9 s gives 125.
            timeDifference = System.DateTime.UtcNow - lastSavedTimeAndDate;
            int timeDifInSec = (int)timeDifference.TotalSeconds;

            // The doubled share is the whole absence only when the double time left outlasts it,
            // and zero otherwise. With 600 s of double time left and 300 s away, doubleTime is
            // 300.
            if (doubleRemain > 0)
            {
                if (doubleRemain > timeDifInSec)
                {
                    doubleTime = timeDifInSec;
                    
                }
                else
                {
                    doubleTime = 0;
                }



            }

            print("<<<<<<<<<<<<<<<<<< double time reward : " + doubleTime.ToString()  +" background time reward : " + timeDifInSec.ToString());


            GrideManager.Instance.SpawnBackgroundBoxex(timeDifInSec);

            // Absences longer than MinimumBgTimeToShowMassage are passed on as a flat 1000
            // seconds, and shorter ones as their real length.
            if (timeDifInSec > MinimumBgTimeToShowMassage)
            {
                LocalDB.AddTotalCoinInBGProcess(true, 1000);
            }
            else
            {
                LocalDB.AddTotalCoinInBGProcess(false, timeDifInSec);
            }


            double CPS = double.Parse(LocalDB.ReturnCoinPerSecound());
            // With no coin rate there is nothing to double, so the grant is skipped.
            if (CPS <= 0 && doubleTime > 0)
                return;

            // In the example, a coin rate of 2 over 300 s adds 600 coins. Past
            // MinimumBgTimeToShowMassage, the grant is fixed at 1000 times the rate.
            if (doubleTime > MinimumBgTimeToShowMassage)
                doubleTime = 1000;



            LocalDB.AddToPlayerTotalCoin(doubleTime * CPS);




        }
        catch (System.Exception e)
        { print(e.Message); }
    }

}
