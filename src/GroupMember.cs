/*
 * Fills one group row from a server JSON node. It shows or hides the join button, picks the group
 * icon and top-element sprite from GameContent, writes the member count, the coin total and the
 * name, and keeps the group id. SetInfo must run before JoinButtonClicked, because groupId is set
 * only there.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class GroupMember : ParentMono
{

    [Header("refrences")]

    public GameObject JoinButton;

    public Image groupIcon;
    public Image topElemanIcon;

    public LocalText groupNameText;
    public LocalText memberCountText;
    public LocalText coinCountText;

    //group Infos
    private string groupName, groupId;

    /// <summary>
    /// The node's keys read are icon_id, top_of_element, count_players, coin, name and id.
    /// </summary>
    public void SetInfo(JSONNode node,bool activeJoinButton)
    {
        if (activeJoinButton)
        {
            JoinButton.SetActive(true);
        }
        else
        {
            JoinButton.SetActive(false);
        }

        //get group icon
        int groupIconId = node["icon_id"].AsInt;
        groupIcon.sprite = GameContent.Instance.ReturnGroupIcon(groupIconId);

        //get top eleman
        int topElemanId = node["top_of_element"].AsInt;
        topElemanIcon.sprite = GameContent.Instance.ReturnCarSprite(topElemanId);

        //member count
        memberCountText.SetDirectText(EnumCollection.GameText.None, node["count_players"].Value);

        //coin count
        double coinCount = double.Parse(node["coin"].Value);
        // double.Parse throws on a coin value that is not a number, which stops SetInfo before
        // groupName and groupId are replaced.
        string coinText = DoubleToSimple(coinCount);
        coinCountText.SetDirectText(EnumCollection.GameText.None, coinText);

        //groupName
        groupName = node["name"].Value;
        groupId = node["id"].Value;
        string sortedLine = ReturnSortedLines(groupName,10);
        groupNameText.SetDirectText(EnumCollection.GameText.None, System.Collections.Fa.faConvert(sortedLine));
    }


    /// <summary>
    /// Sends the groupId stored by the latest SetInfo; before any SetInfo it is null.
    /// </summary>
    public void JoinButtonClicked()
    {        
        MyGroup.Instance.CallJoinMyGroups(groupId);
    }

}
