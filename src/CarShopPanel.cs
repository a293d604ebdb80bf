/*
 * The car shop (the content of PanelType.CarShopPanel): one CarShopItem row per entry of the
 * config's shop list, rebuilt each time the panel shows and after each purchase. BuyEleman puts a
 * shopping box on a free tile for the row's price, or shows NotEnoghSpace when the board is full.
 * CarShopButtonClicked is the shop button's handler: it clears the button's "new" mark and opens
 * the panel, through the tutorial's step 7 while the tutorial waits at step 6.
 */
using UnityEngine;

public class CarShopPanel : ParentMono
{
    public Transform conterntParent;
    public GameObject carShopItem;

    public static CarShopPanel Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    private void OnEnable()
    {
        InitializeList();
    }

    public void CarShopButtonClicked()
    {
        newCarCalmed.instance.newCarWatched();

        if (LocalDB.ReturnGuidIndex() == (int)EnumCollection.GuidIndex.shopGuidFinish)
        {
            GuidClass.GuidAction((int)EnumCollection.GuidIndex.BuyEleman);
            return;
        }

        PanelNavigator.Instansce.ShowPanelOverlay(EnumCollection.PanelType.CarShopPanel);
    }

    void InitializeList()
    {
        for (int i = 0; i < conterntParent.childCount; i++)
        {
            Destroy(conterntParent.GetChild(i).gameObject);
        }

        int listCount = LocalDB.ReturnShopListLength();
        for (int i = 0; i < listCount; i++)
        {
            GameObject g = Instantiate(carShopItem);
            g.SetActive(true);
            Transform tr = g.transform;

            tr.SetParent(conterntParent);
            tr.position = conterntParent.position;
            tr.localScale = Vector3.one;

            int elemanCurrentLevel = LocalDB.ReturnShopElemanLevel(i);
            tr.GetComponent<CarShopItem>().SetInfo(elemanCurrentLevel);
        }
    }

    public void BuyEleman(int level)
    {
        TileClass freeTile = GrideManager.Instance.ReturnFreeTile();
        if (freeTile == null)
        {
            PanelNavigator.Instansce.ShowThisPanel(EnumCollection.PanelType.NotEnoghSpace);
            return;
        }

        double price = LocalDB.ReturnElemansPrices_InShop(level, LocalDB.HowManyTimePlayerBoughtThisEleman(level));
        if (LocalDB.ReturnCurrentPlayerCoin_Double() < price)
        {
            return;
        }

        LocalDB.BuyThisEleman(freeTile, level, price, false);

        // the tutorial's last step closes the panel; its next OnEnable rebuilds the list
        if (gameObject.activeSelf)
        {
            InitializeList();
        }
    }
}
