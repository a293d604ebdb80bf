/*
 * Fills one leaderboard row from a JSON node. It sets the rank text, the avatar, the best item
 * sprite, a shortened nickname and a compact coin total. thisItemIsMe tints the row's background
 * for the player.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

public class TopScoreMember : ParentMono
{
    public Color32 myColor;
    public Image background;
    public Image avatar;
    public Image bestEleman;
    public LocalText nickname;
    public LocalText score;
    public Text orderNumber;

    private void Start()
    {
        

    }

    public void SetInfo (JSONNode node, int order)
    {
        orderNumber.text = node["row"].ToString();

        avatar.sprite = GameContent.Instance.ReturnThisAvatar(node["icon_id"].AsInt);

        bestEleman.sprite = GameContent.Instance.ReturnCarSprite(node["top_of_element"].AsInt);

        // Passes the nickname through ReturnSortedLines with 10 and false before display.
        string sortedLine = ReturnSortedLines(node["nickname"].Value, 10, false);

        nickname.SetDirectText(EnumCollection.GameText.None, sortedLine);

        score.SetDirectText(EnumCollection.GameText.None, DoubleToSimple(node["coin"].AsDouble));
    }


    /// <summary>
    /// Marks the player's own row by setting its background to myColor.
    /// </summary>
    public void thisItemIsMe ()
    {
        background.color = myColor;
    }
}
