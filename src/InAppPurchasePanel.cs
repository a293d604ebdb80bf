/*
 * Each time the panel is enabled, the player's game info is sent first, and a failure closes the
 * panel. On success, the shop list is fetched and its inAppList is stored in LocalDB while a
 * loading screen shows. Purchaser is then initialized, and the buttons are rebuilt from LocalDB,
 * or an Oops message is shown if initialization failed. Completed purchases rebuild the list
 * through GameEventBroadCaster. Escape during loading closes the panel and stops coroutines here
 * and in ServerCommunications.
 */
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;


public class InAppPurchasePanel : ParentMono
{
    public Transform conterntParent;
    public GameObject InAppButton;

    public string InAppJsonTest;

    private void OnEnable()
    {
        Debug.Log("IAP ---  OnEnable");
        StartCoroutine(CheckNetAndGoOn());
    }

    // Update is called once per frame
    void Update()
    {
        // Escape is handled only while the loading screen is active.
        if (Input.GetKeyDown(KeyCode.Escape) && MainLoading.Instance.IsLoadingActive())
        {
            ApplicationMethods.Instance.ClosePanelByBack();
            StopAllCoroutines();
            ServerCommunications.Instanse.StopAllCoroutines();
        }
    }

    IEnumerator CheckNetAndGoOn()
    {
        Debug.Log("IAP ---  CheckNetAndGoOn");
        bool SetScoreResult = false;
        // SetScoreResult stays false unless the callback reports true.
        yield return StartCoroutine(ServerCommunications.Instanse.SetPlayerGameInfo((bool value) => {
            SetScoreResult = value;
        }));

        if (!SetScoreResult)
        {
            PanelNavigator.Instansce.JustCloseThisPanel(EnumCollection.PanelType.InAppPurchasePanel);
            yield break;
        }

        StartCoroutine(GetShoppingList());
        // The purchase handler is added only after a successful send. OnDisable and OnDestroy
        // remove it, so reopening the panel does not stack handlers.
        GameEventBroadCaster.OnInAppPurchase += onInappPurchaseComplete;
    }



    private void OnDisable()
    {
        Debug.Log("IAP ---  OnDisable");
        GameEventBroadCaster.OnInAppPurchase -= onInappPurchaseComplete;
    }
    private void OnDestroy()
    {
        Debug.Log("IAP ---  OnDestroy");
        GameEventBroadCaster.OnInAppPurchase -= onInappPurchaseComplete;
    }

    void onInappPurchaseComplete(string itemId)
    {
        Debug.Log("IAP ---  onInappPurchaseComplete");
        InitializeList();
    }

    IEnumerator GetShoppingList()
    {
        Debug.Log("IAP ---  GetShoppingList");
        // Waits one frame before requesting the list.
        yield return null;
        string result = string.Empty;
        yield return StartCoroutine(ServerCommunications.Instanse.GetInAppShopList(delegate (string value) {
            result = value;
        }));
        // A null or empty reply does nothing more, so the panel stays open with its previous
        // buttons.
        if (!string.IsNullOrEmpty(result))
        {
            MainLoading.Instance.Show();
            // autoDisable(8) is started alongside, and Hide is also called directly once Purchaser
            // initialization ends.
            StartCoroutine(MainLoading.Instance.autoDisable(8));
            JSONNode shopListNode = JSON.Parse(result);

            // The list is stored as text so InitializeList reads it from LocalDB, including after
            // a purchase when this node is gone.
            LocalDB.InAppList = shopListNode["inAppList"].ToString();

            UnityEngine.Debug.Log("IAP --- server response before json parse : " + shopListNode["inAppList"].ToString());

            yield return StartCoroutine(Purchaser.Instance.InitializePurchasing());
            MainLoading.Instance.Hide();
            if (Purchaser.Instance.IsInitialized())
            {
                InitializeList();
            }
            else
            {
                MassagePanel.Instance.ShowTheseMassages(EnumCollection.GameText.Oops);
                PanelNavigator.Instansce.DeactiveAllPanels();
            }
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount stays fixed during the removal
    /// loop. New buttons are added after the old ones, which vanish later.
    /// </summary>
    private void InitializeList()
    {
        UnityEngine.Debug.Log("IAP ---  InitializeList");
        for (int i = 0; i < conterntParent.childCount; i++)
        {
            Destroy(conterntParent.GetChild(i).gameObject);
        }

        JSONArray inAppList = LocalDB.ReturnInAppList();

        for (int i = 0; i < inAppList.Count; i++)
        {
            GameObject g = Instantiate(InAppButton) as GameObject;
            Transform tr = g.transform;

            tr.SetParent(conterntParent);
            // Placing at the parent's position with unit scale keeps the new entry from inheriting
            // the prefab's transform.
            tr.position = conterntParent.position;
            tr.transform.localScale = Vector3.one;

            int elemanCurrentLevel = LocalDB.ReturnShopElemanLevel(i);

            InAppButton myInAppButton = tr.GetComponent<InAppButton>();
            myInAppButton.SetInfo(inAppList[i]);

        }
    }



}
