/*
 * Shows one group member row: nickname, formatted coin total, avatar and the sprite of the element
 * the member asked for. A help button appears only when a help request id is given. Accepting help
 * looks for that element on the player's board. If it is found, the tile is cleared in LocalDB,
 * the element's object is destroyed and the request id goes to MyGroup; otherwise a panel says the
 * element is missing.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class GroupPlayer : ParentMono
{
    public LocalText playerName;
    public LocalText playerCoin;
    public Image avatar;
    public GameObject helpButton;
    private string helpRequestID;
    private int requestedElemanId;
    public Image RequestedEleman;
    /// <summary>
    /// requestedElemanId serves both the sprite shown here and the later board lookup in
    /// AceptHelpClicked. Both it and helpRequestId are kept from the last call.
    /// </summary>
    public void SetInfo(JSONNode node,string coin,string helpRequestId,int elemanId)
    {

        helpRequestID = helpRequestId;
        requestedElemanId = elemanId;

        //if  there is no helpRequestID then help  button should deactive
        if (string.IsNullOrEmpty(helpRequestID))
        {
            helpButton.SetActive(false);
        }
        else
        {
            helpButton.SetActive(true);
        }

        playerCoin.SetDirectText(EnumCollection.GameText.None, DoubleToSimple(node["coin"].AsDouble));

        string sortedLine = ReturnSortedLines(node["nickname"].Value, 10);
        playerName.SetDirectText(EnumCollection.GameText.None, sortedLine);

        RequestedEleman.sprite = GameContent.Instance.ReturnCarSprite(requestedElemanId);

        avatar.sprite = GameContent.Instance.ReturnThisAvatar(node["icon_id"].AsInt);
    }

    /// <summary>
    /// The early return covers rows that were set with a null or empty request id.
    /// </summary>
    public void AceptHelpClicked()
    {
        //if there is no valid helpRequestID return
        if (string.IsNullOrEmpty(helpRequestID)) { return; }

        //check if player has requested eleman or not
        TileClass mytile = GrideManager.Instance.IsThereThisElemanOnTable(requestedElemanId);

        if (mytile == null)
        {
            //show massage that you dont have this eleman
            PanelNavigator.Instansce.ShowThisPanel(EnumCollection.PanelType.YouHaveNotThisElemanToHelp);
            return;
        }
        else
        {
            //set index
            LocalDB.SetElemanLevelOnThisTile(mytile.GetIndex(), EnumCollection.boxType.none, -1);
            //kill the eleman
            Destroy(mytile.eleman.gameObject);          
            MyGroup.Instance.AcceptHelpClicked(helpRequestID);
        }
    }

}
