/*
 * Switches the visibility of the UI panels in allPanels, each identified by the PanelType on its
 * PanelID component. Awake publishes a scene-wide static instance, and other code calls these
 * methods through it. Most methods run a hide pass and then a show pass, so only panels of the
 * requested type stay active. The GameObject overload of ShowPanelOverlay instead toggles just the
 * matching panel and leaves the others as they are.
 */
using UnityEngine;

public class PanelNavigator : MonoBehaviour
{
    public PanelID[] allPanels;

    public static PanelNavigator Instansce
    {
        get;
        private set;
    }

    void Awake()
    {
        // The last PanelNavigator whose Awake runs becomes the instance; a second one in the scene
        // replaces the first.
        Instansce = this;
    }

    /// in this function function just close this panel
    /// it's for close navigation bar
    public void JustCloseThisPanel(EnumCollection.PanelType PID)
    {
        foreach (PanelID item in allPanels)
        {
            if (item.MyPanelType == PID)
            {
                item.gameObject.SetActive(false);
            }
        }
    }

    public void ShowThisPanel(EnumCollection.PanelType PID)
    {
        // The work is split into two passes: every panel of another type is hidden first, then all
        // matching panels are shown, so several panels sharing one type all end up active.
        foreach (PanelID item in allPanels)
        {
            if (item.MyPanelType != PID)
            {
                item.gameObject.SetActive(false);
            }
        }

        foreach (PanelID item in allPanels)
        {
            if (item.MyPanelType == PID)
            {
                item.gameObject.SetActive(true);
            }
        }
    }

    public void ShowThisPanel(GameObject PID_OBJ)
    {
        foreach (PanelID item in allPanels)
        {
            // GetComponent is called on the argument for every panel in both loops, so the
            // argument must carry a PanelID.
            if (item.MyPanelType != PID_OBJ.GetComponent<PanelID>().MyPanelType)
            {
                item.gameObject.SetActive(false);
            }
        }

        foreach (PanelID item in allPanels)
        {
            if (item.MyPanelType == PID_OBJ.GetComponent<PanelID>().MyPanelType)
            {
                item.gameObject.SetActive(true);
            }
        }
    }

    public void ShowPanelOverlay(EnumCollection.PanelType PID)
    {
        // Unlike ShowThisPanel, the first pass hides every panel, the target included, before
        // showing the target again.
        foreach (PanelID item in allPanels)
        {
            item.gameObject.SetActive(false);
        }

        foreach (PanelID item in allPanels)
        {
            if (item.MyPanelType == PID)
            {
                item.gameObject.SetActive(true);
            }
        }
    }

    public void ShowPanelOverlay(GameObject PID_OBJ)
    {
        // The panel is matched by GameObject reference rather than by type and its active state is
        // flipped, so two calls in a row restore the starting state.
        foreach (PanelID item in allPanels)
        {
            if (item.gameObject == PID_OBJ)
            {
                if (item.gameObject.activeSelf)
                {
                    item.gameObject.SetActive(false);
                }
                else
                {
                    item.gameObject.SetActive(true);
                }
            }
        }
    }

    public GameObject ReturnThisPanel(EnumCollection.PanelType PID)
    {
        // Returns the first panel in array order with that type, or null when none matches.
        foreach (PanelID item in allPanels)
        {
            if (item.MyPanelType == PID)
            {
                return item.gameObject;
            }
        }

        return null;
    }

    public bool IsAnyPanelActive()
    {
        foreach (PanelID item in allPanels)
        {
            // activeSelf reads the panel's own flag, so a panel whose parent is inactive still
            // counts as active here.
            if (item.gameObject.activeSelf)
            {
                return true;
            }
        }

        return false;
    }

    public void DeactiveAllPanels()
    {
        foreach (PanelID item in allPanels)
        {
            // Entries are null-checked before use. A levelUp panel also notifies NewHelpSystem
            // before it is hidden, whether or not it was active.
            if (item != null && item.MyPanelType == EnumCollection.PanelType.levelUp)
            {
                NewHelpSystem.instance.levelUpButtonClicked();
            }

            if (item != null)
            {
                item.gameObject.SetActive(false);
            }
        }
    }
}
