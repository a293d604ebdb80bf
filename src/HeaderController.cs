/*
 * The main panel's header: the player's coins and the coins a second (doubled while double production
 * lasts, as the income tick pays them), written as the game writes coins and kept up to date while the
 * header shows (the tutorial shows it from step 5).
 */
using UnityEngine;
using UnityEngine.UI;

public class HeaderController : ParentMono
{
    public Text coinCount;
    public Text coinPerSecond;

    private void OnEnable()
    {
        GameEventBroadCaster.OnUIChanged += UIChanged;
        UIChanged(EnumCollection.UIElement.playerCoin);
    }

    private void UIChanged(EnumCollection.UIElement ui)
    {
        if (ui != EnumCollection.UIElement.playerCoin && ui != EnumCollection.UIElement.CoinPerSecound)
        {
            return;
        }
        coinCount.text = DoubleToSimple(LocalDB.ReturnCurrentPlayerCoin_Double());
        coinPerSecond.text = DoubleToSimple(LocalDB.ReturnCoinPerSecound_Double() * (LocalDB.DoubleProductionRemainTime() > 0 ? 2 : 1));
    }

    private void OnDisable()
    {
        GameEventBroadCaster.OnUIChanged -= UIChanged;
    }
}
