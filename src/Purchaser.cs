using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.SceneManagement;

using System;
using SimpleJSON;
using System.Linq;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing;

/// Example IAP Manager.
public class Purchaser : ParentMono, IStoreListener
{
    static IStoreController m_StoreController;          // The Unity Purchasing system.
    static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    public Text debugText;

    public string InAppJsonTest;

    public static Purchaser Instance
    {
        get;
        private set;
    }

    void Awake()
    {
        Debug.Log("IAP --- Awake()");
        Instance = this;
    }

    // Start is called before the first frame update
    public void Start()
    {
        Debug.Log("IAP --- Start()");

        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            StopAllCoroutines();
        }
    }

    public IEnumerator InitializePurchasing()
    {
        Debug.Log("IAP --- Initilize IAP from inAppPruchasePanel.cs ");

        while (!IsInitialized())
        {
            Init();
            yield return OneSecountWaite;
        }

    }

    public void forceInitilize()
    {
        Init();
    }


    void Init()
    {

        Debug.Log("IAP --- Init()");

        debugText.text = string.Empty;



        m_StoreController = null;
        m_StoreExtensionProvider = null;

        JSONArray readAllItems = LocalDB.ReturnInAppList();
        Debug.Log("IAP --- ReturnInAppList is done. " + readAllItems.ToString());

        Dictionary<string, string> products = new Dictionary<string, string>();



        for (int i = 0; i < readAllItems.Count; i++)
        {
            if (readAllItems[i]["product"] == null)
            {
                continue;
            }

            products.Add(readAllItems[i]["product"]["itemId"].Value, readAllItems[i]["product"]["itemType"].Value);
            Debug.Log("IAP --- product " + i + " itemid : " + readAllItems[i]["product"]["itemId"].Value + "  :  item type : " + readAllItems[i]["product"]["itemType"].Value);

            debugText.text += "itemid : " + readAllItems[i]["product"]["itemId"].Value + "  :  item type : " + readAllItems[i]["product"]["itemType"].Value + '\n';
        }

        var builderNormal = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());


        foreach (KeyValuePair<string, string> element in products)
        {
            if (element.Value == "consumable")
            {
                Debug.Log("IAP --- product is consumable" + element.Key.ToString());
                builderNormal.AddProduct(element.Key, ProductType.Consumable, new IDs
            {
                { element.Key, GooglePlay.Name },
                 { element.Key, MacAppStore.Name }

            });
            }
            else if (element.Value == "nonConsumable")
            {
                Debug.Log("IAP --- product is nonConsumable" + element.Key.ToString());
                builderNormal.AddProduct(element.Key, ProductType.NonConsumable, new IDs
                {
                { element.Key, GooglePlay.Name },
                 { element.Key, MacAppStore.Name }
                });
            }

        }


        Debug.Log("IAP --- send data to unity for IAP Control ");

        UnityPurchasing.Initialize(this, builderNormal);
    }

    public bool IsInitialized()
    {
        Debug.Log("IAP --- IsInitialized ");

        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    public void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
        
            Debug.Log("IAP --- buy product  BuyProductID ");
            Product product = m_StoreController.products.WithID(productId);

            if (product != null)
            {
                debugText.text += "productId : " + productId + " availableToPurchase : " + product.availableToPurchase + '\n';


            }
            else
            {
                debugText.text += "made product is null for this item id : " + productId + '\n';
            }


            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                m_StoreController.InitiatePurchase(product);
            }
            else
            {

                Debug.Log("IAP --- BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("IAP --- BuyProductID FAIL. Not initialized.");
            debugText.text += "purchase is not initialized \n";
            MassagePanel.Instance.ShowTheseMassages(EnumCollection.GameText.Oops);
        }
    }

    public void RestorePurchases()
    {
        debugText.text += "RestorePurchases called \n";
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("IAP --- RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("IAP --- RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("IAP --- RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("IAP --- RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("IAP --- OnInitialized: PASS");

        debugText.text += "OnInitialized called \n";
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        m_StoreController = controller;

        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        MassagePanel.Instance.ShowTheseMassages(EnumCollection.GameText.Oops);
        debugText.text += "OnInitializeFailed called \n";
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharvesting logs.
        Debug.Log("IAP --- OnInitializeFailed InitializationFailureReason:" + error);
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log("IAP --- ProcessPurchase called  done!");
        debugText.text += "ProcessPurchase called  done!  " + args.purchasedProduct.definition.id + "\n";
        LocalDB.ThisProductHasBeenPurchasedComplete(args.purchasedProduct.definition.id);
        // A consumable product has been purchased by this user.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        MassagePanel.Instance.ShowTheseMassages(EnumCollection.GameText.Oops);

        debugText.text += "IAP --- OnPurchaseFailed called  : " + product.definition.storeSpecificId + "  reson : " + failureReason + "\n";
        MassagePanel.Instance.ShowTheseMassages(EnumCollection.GameText.Oops);
        Debug.Log(string.Format("IAP --- OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    private static string kProductNameAppleSubscription = "examplestudio.at.examplegame.carplanet";
    private static string kProductNameGooglePlaySubscription = "examplestudio.at.examplegame.carplanet";
}
