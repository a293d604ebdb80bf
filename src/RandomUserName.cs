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
            string temp = "Guest " + Random.Range(110, 987) + Random.Range(139, 887) + Random.Range(109, 975);

            userNameField.text = temp;
            userNameField.textComponent.text = temp;

            LocalDB.Username = temp;
        }
        else
        {
            userNameField.text = LocalDB.Username;
            userNameField.textComponent.text = LocalDB.Username;
        }


    }
}
