/*
 * Counts game launches and reads a saved tutorial-skip flag in Awake. On Start and on each
 * level-up event, it activates at most one help step whose activeLevel equals the player's current
 * level. Both values live in PlayerPrefs, so they persist between runs.
 */
using UnityEngine;

public class NewHelpSystem : MonoBehaviour
{
    public bool isSkiped;
   
    public static NewHelpSystem instance;
    public HelpAnimationController[] helpList;

    public void Awake()
    {
        // Only the first instance is kept; any later one destroys its own object.
        if (instance == null)
        {
            instance = this;
        }
        else
            Destroy(gameObject);

        // Incremented on each Awake, so the first launch stores 1, the second 2, and so on.
        if (!PlayerPrefs.HasKey("GameRunTimes"))
        {
            PlayerPrefs.SetInt("GameRunTimes", 1);
        }
        else
        {
            PlayerPrefs.SetInt("GameRunTimes", PlayerPrefs.GetInt("GameRunTimes") + 1);
        }
        
        if (PlayerPrefs.HasKey("skipTutorial"))
        {
            // Only the exact string "true" counts as skipped; any other stored value, or a missing
            // key, leaves isSkiped false.
            if (PlayerPrefs.GetString("skipTutorial") == "true")
            {
                isSkiped = true;
            }
            else
            {
                isSkiped = false;

            }
        }
        else
        {
            isSkiped = false;
        }

    }

    // Start is called before the first frame update
    void Start()
    {
        Debug.Log("///////////// HELP / Player Activated ");
        helpListController();
    }

    public void hideHelpStep(int id)
    {
    }

    void newLevelReached()
    {
        helpListController();
    }
    /// <summary>
    /// Parses LocalDB.playerLevel, which throws for a non-numeric value, and activates the first
    /// unwatched entry at that level. For example, at level 3 with entries 0 and 2 both at level 3
    /// and entry 0 already watched, entry 2 is activated and the loop stops.
    /// </summary>
    void helpListController()
    {
        int level = int.Parse(LocalDB.playerLevel);
        for (int i = 0; i < helpList.Length; i++)
        {
            if (helpList[i].activeLevel == level)
            {
                Debug.Log("active level is " + i.ToString());

                if (helpList[i].isWatched())
                {
                    Debug.Log("active level is " + i.ToString() + "iswatched");
                }
                else
                {
                    Debug.Log("****************************** active level is " + i.ToString()+" activated");
                    helpList[i].helpActivated();
                    break;
                }
            }

        }
    }

    /// <summary>
    /// Creates the key with 1 when it is absent, so a missing key reads as one launch.
    /// </summary>
    public int getRunTimes()
    {
        if (PlayerPrefs.HasKey("GameRunTimes"))
        {
            return PlayerPrefs.GetInt("GameRunTimes");

        }
        else
        {
            PlayerPrefs.SetInt("GameRunTimes", 1);
            return 1;
        }
    }


    public void levelUpButtonClicked()
    {
        Debug.Log("NEW LEVEL EVENT");
        newLevelReached();
    }


    /// <summary>
    /// Persists the flag so the next Awake reads it back as skipped.
    /// </summary>
    public void skipAllTutorials()
    {
        isSkiped = true;
        PlayerPrefs.SetString("skipTutorial", "true");
    }


}
