/*
 * Fills the name field from LocalDB, first creating and saving a "Guest" name built from three
 * random numbers when no name is stored.
 */
using UnityEngine;
using UnityEngine.UI;

public class RandomUserName : MonoBehaviour
{
    public InputField userNameField;

    // Start is called before the first frame update
    void Start()
    {
        if (LocalDB.Username == string.Empty)
        {
            // The int Random.Range excludes its max, so each part is three digits, for example
            // "Guest 452731108".
            string guestName = "Guest " + Random.Range(110, 987) + Random.Range(139, 887) + Random.Range(109, 975);

            userNameField.text = guestName;
            userNameField.textComponent.text = guestName;

            LocalDB.Username = guestName;
        }
        else
        {
            userNameField.text = LocalDB.Username;
            userNameField.textComponent.text = LocalDB.Username;
        }


    }
}
