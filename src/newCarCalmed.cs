/*
 * Highlights a shop button when a new car is discovered and clears the highlight once it is
 * viewed. The newest and last-viewed IDs are kept in PlayerPrefs, so an unseen discovery is
 * highlighted again after a restart. Below player level 1, a tutorial button is shown instead of
 * the shop button.
 */
using UnityEngine;
using UnityEngine.UI;

public class newCarCalmed : MonoBehaviour
{
    public static newCarCalmed instance { get; private set; }
    public GameObject newItemIcon;
    public Animator aniamtor;
    public GameObject tutorialButton;
    public Image selfButton;
    
    Transform thisTransform;

    bool Scalling;
    Vector3 defaultScale;
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        // Saved so newCarWatched can restore the scale that the animator changes.
        defaultScale = transform.localScale;
        thisTransform = transform;

    }
    void Start()
    {
        if (!PlayerPrefs.HasKey("newDiscoverID"))
        {
            PlayerPrefs.SetInt("newDiscoverID", 0);
        }

        if (!PlayerPrefs.HasKey("watchedDiscoverID"))
        {
            PlayerPrefs.SetInt("watchedDiscoverID", 0);
        }

        int newDiscoverID = PlayerPrefs.GetInt("newDiscoverID");
        int watchedDiscoverID = PlayerPrefs.GetInt("watchedDiscoverID");

        // A discovery newer than the last viewed one replays the highlight at start.
        if (newDiscoverID > watchedDiscoverID)
        {
            newCarAdded(newDiscoverID);
        }
        else
        {
            newItemIcon.SetActive(false);
        }

        refreshSetting();
    }

    /// <summary>
    /// Requires player level 2 or higher and skips IDs 1 to 4. For example, carID 5 at level 2
    /// starts the animation and stores 5 as newDiscoverID, while carID 3, or any ID at level 1,
    /// changes nothing.
    /// </summary>
    public void newCarAdded(int carID)
    {
        if (int.Parse(LocalDB.playerLevel) >= 2)
        {
            if (carID != 1 && (carID != 2) && carID != 3 && carID != 4)
            {
                Scalling = true;
                aniamtor.enabled = true;
                aniamtor.Play("car shop new elements");
                PlayerPrefs.SetInt("newDiscoverID", carID);
                newItemIcon.SetActive(true);
            }
        }
    }

    public void newCarWatched()
    {
        Scalling = false;
        // Turning the animator off stops the effect but leaves the last animated pose, so scale
        // and rotation are reset by hand.
        aniamtor.enabled = false;
        thisTransform.localScale = defaultScale;
        thisTransform.localEulerAngles = Vector3.zero;
        newItemIcon.SetActive(false);

        int newDiscoverID = PlayerPrefs.GetInt("newDiscoverID");
        // Marking the newest ID as viewed keeps Start from highlighting it again.
        PlayerPrefs.SetInt("watchedDiscoverID", newDiscoverID);

        refreshSetting();
    }

    public void refreshSetting()
    {
        // At level 1 or above, the shop button replaces the tutorial button; int.Parse throws on a
        // non-numeric level.
        if (int.Parse(LocalDB.playerLevel) >= 1)
        {
            tutorialButton.SetActive(false);
            selfButton.enabled = true;
        }
        else
        {
            tutorialButton.SetActive(true);
            selfButton.enabled = false;
        }
    }
}
