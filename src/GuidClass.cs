/*
 * Runs the first-run tutorial as numbered steps saved in LocalDB. Any script advances it by
 * invoking the static GuidAction with a step index. OnGuidAction then saves the index, hides open
 * panels and all guide panels, and shows the step's panel, sets Time.timeScale and seeks the
 * frozen mainPanel animation to a fixed time. Steps 1 and 2 also spawn a box on a set tile. At
 * startup, a saved index of 8 or more skips the tutorial without subscribing to GuidAction.
 */
using System;
using UnityEngine;


public class GuidClass : MonoBehaviour
{
    /// <summary>
    /// Static, so callers need no reference to this object. It is subscribed in Start only while
    /// the tutorial is unfinished and removed in OnDestroy.
    /// </summary>
    public static Action<int> GuidAction;

    public GameObject[] AllGuids;
    public GameObject handTapGuid;
    public Animation mainPanelAnimation;
    public TileClass firstTile;
    public TileClass secoundTile;
    public GameObject CarshopButton;

    public static GuidClass Instance { get; private set; }
    /// <summary>
    /// Play followed by speed 0 holds mainPanel at one frame. Later code only sets its time to
    /// choose that frame, e.g. time 7 for the finished layout.
    /// </summary>
    void Awake()
    {
        Instance = this;
        mainPanelAnimation.Play();
        mainPanelAnimation["mainPanel"].speed = 0;
        mainPanelAnimation["mainPanel"].time = 0;
    }

    void Start()
    {

        if (LocalDB.ReturnGuidIndex() >= (int)EnumCollection.GuidIndex.shopGuidFinish)
        {
            CarshopButton.SetActive(true);
        }

        // For a finished tutorial, time is restored, guide panels are hidden and the animation is
        // jumped to 7. The return comes before the subscription, so GuidAction no longer reaches
        // this object.
        if (LocalDB.ReturnGuidIndex() >= (int)EnumCollection.GuidIndex.BuyElemanSpecials)
        {
            CarshopButton.SetActive(true);
            Time.timeScale = 1;
            DeactiveAll();
            mainPanelAnimation["mainPanel"].time = 7;
            // int.Parse throws if playerLevel is not numeric. A level below 2, e.g. "1", keeps
            // this object and the hand hint active.
            if(int.Parse(LocalDB.playerLevel) < 2)
            {
                // if in level 1     keep the guid active
            }
            else
            {
                //if we are higher than level 2 all guids should destroy
                handTapGuid.SetActive(false);
                this.gameObject.SetActive(false);
            }
            return;
        }
        
        // Subscribing before replaying the saved step lets later steps reach this object.
        GuidAction += OnGuidAction;
        OnGuidAction(LocalDB.ReturnGuidIndex());
    }

    void OnDestroy()
    {
        GuidAction -= OnGuidAction;
    }

    public void OnGuidAction(int guidIndex)
    {
        // An index past the last step returns before anything is saved or changed.
        if ((int)EnumCollection.GuidIndex.BuyElemanSpecials < guidIndex) { return; }

        PanelNavigator.Instansce.DeactiveAllPanels();


        // Saving first means a restart resumes at this step through Start.
        LocalDB.SetGuidIndex(guidIndex);
        DeactiveAll();

        CarshopButton.SetActive(false);

        // For steps 0 to 4 the panel index equals the step. Step 5 shows no panel, and steps 6 and
        // 7 use panels 5 and 6 with time scale 0, pausing scaled time while they show. Step 8
        // restores scale 1 and only shows the car shop button.
        switch (guidIndex)
        {
            case (int)EnumCollection.GuidIndex.bgCoinSituation:
                Time.timeScale = 1;
                AllGuids[0].SetActive(true);
                mainPanelAnimation["mainPanel"].time = 0;
                break;
            case (int)EnumCollection.GuidIndex.openBoxGuidMessage:
                Time.timeScale = 1;
                mainPanelAnimation["mainPanel"].time = 0;
                AllGuids[1].SetActive(true);
                BoxSpawner.Instance.Spawn_normal_Box(firstTile,true);
                
                break;
            case (int)EnumCollection.GuidIndex.openBoxGuid:
                Time.timeScale = 1;
                mainPanelAnimation["mainPanel"].time = 0;
                AllGuids[2].SetActive(true);
                BoxSpawner.Instance.Spawn_normal_Box(secoundTile,true);
                break;
            case (int)EnumCollection.GuidIndex.MergeGuid:
                Time.timeScale = 1;
                mainPanelAnimation["mainPanel"].time = 0;
                AllGuids[3].SetActive(true);
                break;
            case (int)EnumCollection.GuidIndex.TapCountGuid:
                Time.timeScale = 1;
                AllGuids[4].SetActive(true);
                mainPanelAnimation["mainPanel"].time = 4;
                break;
            case (int)EnumCollection.GuidIndex.shopGuid:
                DeactiveAll();
                Time.timeScale = 1;
                mainPanelAnimation["mainPanel"].time = 5;
                break;
            case (int)EnumCollection.GuidIndex.shopGuidFinish:
                CarshopButton.SetActive(true);
                Time.timeScale = 0;
                mainPanelAnimation["mainPanel"].time = 5;
                AllGuids[5].SetActive(true);
                break;
            case (int)EnumCollection.GuidIndex.BuyEleman:
                Time.timeScale = 0;
                CarshopButton.SetActive(true);
                PanelNavigator.Instansce.ShowPanelOverlay(EnumCollection.PanelType.CarShopPanel);
                AllGuids[6].SetActive(true);
                mainPanelAnimation["mainPanel"].time = 7;
                break;
            case (int)EnumCollection.GuidIndex.BuyElemanSpecials:
                CarshopButton.SetActive(true);
                mainPanelAnimation["mainPanel"].time = 7;
                Time.timeScale = 1;
                break;
        }
    }

    /// <summary>
    /// True if any guide panel is active in itself; the loop checks every entry instead of stopping
    /// at the first hit.
    /// </summary>
    public bool IsAnyGuidPanelActive()
    {
        bool returnValue = false;
        for (int i = 0; i < AllGuids.Length; i++)
        {
            if (AllGuids[i].activeSelf)
            {
                returnValue = true;                
            }
        }

        return returnValue;
    }


    public void DeactiveAll()
    {
        for (int i = 0; i < AllGuids.Length; i++)
        {
            AllGuids[i].SetActive(false);
        }
    }

}
