/*
 * Shows the coins earned in the background and offers to double them with a video ad. SetInfo
 * fills in the amount and its double, and the button requests an ad with goal doubleBGcoin. A
 * completed ad reported through GameEventBroadCaster.OnAdsComplete pays
 * LocalDB.LastBgCoinGivenToPlayer once more and switches to the doubled view.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BGCoinPanel : ParentMono {

    public static BGCoinPanel Instance { get; private set; }

    public LocalText DoubleItText;
    public LocalText DoubledText;
    public LocalText DoubleItTextToThis;
    public GameObject DoubleItParent;
    public GameObject DoubledParent;


    /// <summary>
    /// Each enable subscribes again and resets to the offer view. OnDisable and OnDestroy remove
    /// the handler, so repeated enables do not stack it.
    /// </summary>
    private void OnEnable()
    {
        Instance = this;

     GameEventBroadCaster.OnAdsComplete += OnAdComplete;
        DoubleItParent.SetActive(true);
        DoubledParent.SetActive(false);
    }
    void OnDisable()
    {
        GameEventBroadCaster.OnAdsComplete -= OnAdComplete;
    }
    private void OnDestroy()
    {
        GameEventBroadCaster.OnAdsComplete -= OnAdComplete;
    }


    void OnAdComplete(EnumCollection.adsType adtype, EnumCollection.adsGoal adGoal, int id, bool complete)
    {
        if (!gameObject.activeSelf)
        {
            GameEventBroadCaster.OnAdsComplete -= OnAdComplete;
            return;
        }
        if (adGoal == EnumCollection.adsGoal.doubleBGcoin && complete)
        {
            DoubleCoinsAfterShowAds();
        }
    }


    public void SetInfo(double coinInBG)
    {
        if (Instance == null)
        {
            Instance = this;
        }

        DoubleItText.SetDirectText(EnumCollection.GameText.None, DoubleToSimple(coinInBG));
        DoubledText.SetDirectText(EnumCollection.GameText.None, DoubleToSimple(coinInBG));
        DoubleItTextToThis.SetDirectText(EnumCollection.GameText.None, DoubleToSimple(coinInBG*2));

    }


    public void UpgradeButttonClicked()
    {
        Advertisments.Instance.CallGetAdd(EnumCollection.adsType.video, EnumCollection.adsGoal.doubleBGcoin, 0);
    }

    void DoubleCoinsAfterShowAds()
    {
        // Adding the stored amount a second time doubles the payout: 500 given offline becomes
        // 1000, and SetInfo then receives 1000.
        LocalDB.AddToPlayerTotalCoin(double.Parse(LocalDB.LastBgCoinGivenToPlayer));
        SetInfo(double.Parse(LocalDB.LastBgCoinGivenToPlayer) * 2);

        DoubleItParent.SetActive(false);
        DoubledParent.SetActive(true);

    }

}
