/*
 * Toggles header widgets on the main panel. The group icon shows only when a group name is stored.
 * The in-app purchase button shows from player level 3 up, and it is rechecked on every UI-changed
 * broadcast while the panel is enabled.
 */
using UnityEngine;

public class MainPanelController : MonoBehaviour
{
    public GameObject headerGroupIcon;
    public GameObject iapButton;
    // Use this for initialization
    void Start()
    {

        if(string.IsNullOrEmpty( LocalDB.myGroupName))
        {
            headerGroupIcon.SetActive(false);
        }
        else
        {
            headerGroupIcon.SetActive(true);
            GameEventBroadCaster.OnUIChanged(EnumCollection.UIElement.groupUpdate);
        }
        UIChanged(EnumCollection.UIElement.none);
    }

    private void OnEnable()
    {
        GameEventBroadCaster.OnUIChanged += UIChanged;
    }

    private void UIChanged(EnumCollection.UIElement ui)
    {
        // playerLevel is stored as a string: "2" hides the button and "3" shows it.
        if(int.Parse( LocalDB.playerLevel) >= 3)
        {
            iapButton.SetActive(true);
        }
        else
        {
            iapButton.SetActive(false);
        }
    }
    private void OnDestroy()
    {
        GameEventBroadCaster.OnUIChanged -= UIChanged;
    }
    private void OnDisable()
    {
        GameEventBroadCaster.OnUIChanged -= UIChanged;
    }

}
