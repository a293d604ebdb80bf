/*
 * Fills one shop entry from a node of the server's in-app list. The node's type, parsed into
 * inAppType, selects the description, icon and value label. The product sub-object supplies the
 * item id, price and value shown. Any exception while filling destroys the entry. BuyButtonClicked
 * passes the stored item id to Purchaser.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class InAppButton : ParentMono
{
    private EnumCollection.inAppType inAppEnumType;
    public Image icon;
    public LocalText description;
    public LocalText targetValue;

    public Text priceInMarket;

    public GameObject levelLock;
    public Text requerLevelText;

    public Button buyButton;

    private string itemId, itemType, price, value, itemLevel;


    public void SetInfo(JSONNode itemNodeInfo)
    {

        string mPlayerLevel = LocalDB.playerLevel;

        try
        {
            // Enum.Parse throws for a type string outside inAppType, which sends control to the
            // catch that destroys this entry.
            inAppEnumType = (EnumCollection.inAppType)System.Enum.Parse(typeof(EnumCollection.inAppType), itemNodeInfo["type"].Value);

            print("IAP  enum type " + itemNodeInfo["type"].Value);


            description.JustSetText(Localization.Instance.ReturnInAppDescription(inAppEnumType));

            icon.sprite = GameContent.Instance.ReturnInAppIcon(inAppEnumType);

            // For level-up entries, the icon from tapButtonUpdater replaces the one just set.
            if (inAppEnumType == EnumCollection.inAppType.elemanBaseLevelUp)
            {
                icon.sprite = tapButtonUpdater.instance.getCurrentIconForShop();
            }

            if (inAppEnumType == EnumCollection.inAppType.removeAds)
            {
                Debug.Log("Remove Ads --------> state is : " + LocalDB.RetuenRemoveAdsState());
                // A remove-ads state of 1 disables buying and any other value enables it. Other
                // types keep the button's interactable state unchanged.
                if (LocalDB.RetuenRemoveAdsState() == 1)
                {
                    buyButton.interactable = false;
                    //remove ads is bought and should be used just one time
                }
                else
                {
                    buyButton.interactable = true;
                }
            }

            itemType = itemNodeInfo["product"]["itemType"].Value;
            itemId = itemNodeInfo["product"]["itemId"].Value;
            price = itemNodeInfo["product"]["prices"].Value;
            value = itemNodeInfo["product"]["value"].Value;
            itemLevel = itemNodeInfo["product"]["level"].Value.ToString();

            string showedVal = string.Empty;
            // Level-up entries show value plus one, e.g. "3" shows "4". int.Parse throws on a
            // non-integer value here.
            if (inAppEnumType == EnumCollection.inAppType.elemanBaseLevelUp)
            {
                showedVal = (int.Parse(value) + 1).ToString();
            }
            else
            {
                showedVal = DoubleToSimple(double.Parse(value, System.Globalization.CultureInfo.InvariantCulture));
            }

            // coinPack replaces the shown amount with coins per second times value, e.g. 20 per
            // second × 300 gives 6000 before DoubleToSimple.
            if (itemNodeInfo["type"].Value == "coinPack")
            {
                double coins = LocalDB.ReturnCoinPerSecound_Double() * double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                showedVal = DoubleToSimple(coins);
            }

            targetValue.JustSetText(" " + Localization.Instance.ReturnInAppValueExtention(inAppEnumType) + "  " + showedVal + " ");

            // The entry is hidden, not destroyed, when the price is null, empty, "0" or "0.0".
            priceInMarket.text = price;


            //if price is equal 0 we should hide the object and dont show it on panel
            if (price == string.Empty || price == "0" || price == "0.0" || price == null)
            {
                gameObject.SetActive(false);
            }

        }
        catch (System.Exception ex)
        {
            print(ex.Message);
            Destroy(this.gameObject);
        }



    }

    /// <summary>
    /// Buys with the itemId stored by the last SetInfo.
    /// </summary>
    public void BuyButtonClicked()
    {
        Debug.Log("IAP --- BuyButtonClicked()");
        Purchaser.Instance.BuyProductID(itemId);
    }

}
