/*
 * Drives the clicker loop once per frame with three independent timers. One produces an automatic
 * tap each second after the guide passes the tap step. One adds passive coins each second. One
 * uploads player info to the server every 25 seconds. Tap throttles both manual and automatic taps
 * and sends them to LocalDB.
 */
using UnityEngine;

public class GameManager : ParentMono
{
    public static GameManager Instance { get; private set; }
   
    /// <summary>
    /// Each of these holds the Time.time at which its timer last fired; all start at 0, so each
    /// timer first fires one second, or 25 seconds, into play.
    /// </summary>
    float counter;
    float lastTap;
    float TimeToGiveScore;
    float TimeToSetScore;
   
    public void Tap(bool manual)
    {
        // Taps closer than 0.1 s apart are dropped, and that includes the automatic tap from
        // Update.
        if (Time.time < lastTap + 0.1f) { return; }
        // Only manual taps play the tap sound.
        if (manual) AudioPlayer.Instance.PlayThisSoundEffect(10, 0.1f);

        lastTap = Time.time;

        LocalDB.AddTapCount(manual);
    }

    private void Update()
    {
      
        if(Time.time > counter + 1)
        {
            // Automatic taps begin only once the guide index reaches TapCountGuidFinish; they are
            // passed as non-manual.
            if (LocalDB.ReturnGuidIndex() >= (int)EnumCollection.GuidIndex.TapCountGuidFinish) Tap(false);

            counter = Time.time;
        }

        if (Time.time > TimeToGiveScore + 1)
        {
            // Passive income is credited about once a second, and the exact rate is decided inside
            // LocalDB.
            LocalDB.AddToPlayerTotalCoinAccordingCoinPerSecound();

            TimeToGiveScore = Time.time;
        }

        if (Time.time > TimeToSetScore + 25f)
        {
            bool SetScoreResult = false;
            // Player info is uploaded in the background every 25 s with the flag false.
            StartCoroutine(ServerCommunications.Instanse.SetPlayerGameInfo((value)=> { SetScoreResult = value; }, false));
            TimeToSetScore = Time.time;
        }
    }
}
