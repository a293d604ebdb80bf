/*
 * One row of the car shop: the car's sprite, name and current price (its base price raised by
 * each earlier purchase). The row wires its own buy button to CarShopPanel.BuyEleman and is named
 * by its car's level (carRow0, carRow1, ...), so the player can pick one.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarShopItem : ParentMono
{
    public Image icon;
    public LocalText elemanName;
    public Text price;
    public Button buyButton;

    int level;

    public void SetInfo(int elemanLevel)
    {
        level = elemanLevel;
        name = "carRow" + level;

        icon.sprite = GameContent.Instance.ReturnCarSprite(level);
        elemanName.SetDirectText(EnumCollection.GameText.None, Localization.Instance.ElemanName(level));
        price.text = DoubleToSimple(LocalDB.ReturnElemansPrices_InShop(level, LocalDB.HowManyTimePlayerBoughtThisEleman(level)));

        buyButton.onClick.RemoveAllListeners();
        buyButton.onClick.AddListener(BuyButtonClicked);
    }

    public void BuyButtonClicked()
    {
        CarShopPanel.Instance.BuyEleman(level);
    }
}
