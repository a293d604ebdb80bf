/*
 * Profile screen that shows the stored name, avatar and language and lets the player submit a new
 * name and avatar. OnEnable refreshes every widget from LocalDB. The button handler checks the
 * name format and starts a coroutine that waits for the server reply. Only on success does it
 * write LocalDB, refresh the panel and broadcast avatar and nickName UI changes. Logout also waits
 * for the server before resetting AppInitialized and loading the entry scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class ProfilePanel : MonoBehaviour
{
    public ToggleGroup avatarToggleGroup;
    public Toggle[] AllAvatarsToggles;
    public Image profileImage;
    public LocalText nickNameText;
    public Text selectedLanguage;
    public InputField usernameField;

    /// <summary>
    /// Pending values, loaded from LocalDB on enable and overwritten from the input field and
    /// toggles on submit.
    /// </summary>
    private int newAvatar;
    private string newNickName;

    void OnEnable()
    {
        // set toggle false all
        avatarToggleGroup.SetAllTogglesOff();

        usernameField.text = LocalDB.Username;
        profileImage.sprite = GameContent.Instance.ReturnThisAvatar(LocalDB.PlayerAvatar);
        nickNameText.SetDirectText(EnumCollection.GameText.None, LocalDB.Username);
        selectedLanguage.text = LocalDB.GameLanguage;

        newAvatar = LocalDB.PlayerAvatar;
        newNickName = LocalDB.Username;
        SetAvatar();
    }

    /// <summary>
    /// call from button
    /// </summary>
    public void CallChangeProfileNickNameAndAvatar()
    {
        // An invalid name returns silently, with no message and no server call.
        if (!RegularExp.ValidUsername(usernameField.text))
        {
            return;
        }

        StartCoroutine(ChangeNickNameAndAvatar());
    }

    private IEnumerator ChangeNickNameAndAvatar()
    {
        newNickName = usernameField.text;
        // The chosen avatar is the index of the first toggle that is on, or 0 if none is.
        newAvatar = RetuActiveToggle();
        print("===========>>>>>>>>>>>>>." + newAvatar);



        bool result = false;
        // result stays false unless the callback passes true, so a failed call leaves LocalDB and
        // the panel unchanged.
        yield return StartCoroutine(ServerCommunications.Instanse.ChangeNickNameAndAvatarIndex(value =>
        {
            result = value;
        }, newNickName, newAvatar, true));

        if (result)
        {
            LocalDB.Username = newNickName;
            LocalDB.PlayerAvatar = newAvatar;

            avatarToggleGroup.SetAllTogglesOff();

            usernameField.text = LocalDB.Username;
            profileImage.sprite = GameContent.Instance.ReturnThisAvatar(LocalDB.PlayerAvatar);
            nickNameText.SetDirectText(EnumCollection.GameText.None, LocalDB.Username);
            selectedLanguage.text = LocalDB.GameLanguage;

            newAvatar = LocalDB.PlayerAvatar;
            newNickName = LocalDB.Username;

            GameEventBroadCaster.OnUIChanged.Invoke(EnumCollection.UIElement.avatar);
            GameEventBroadCaster.OnUIChanged.Invoke(EnumCollection.UIElement.nickName);

            SetAvatar();
        }
    }


    public void ExitAccountFinal()
    {
        StartCoroutine(Logout());
    }

    private IEnumerator Logout()
    {
        bool result = false;
        yield return StartCoroutine(ServerCommunications.Instanse.Logout(value =>
        {
            result = value;
        }, true));

        if (result)
        {
            // The flag is cleared before the entry scene loads, and only after the server confirms
            // the logout.
            PlayerPrefs.SetInt("AppInitialized", 0);
            ApplicationMethods.Instance.LoadThisLevel("entry");
        }
    }


    private void SetAvatar()
    {
        // false for all
        for (int i = 0; i < AllAvatarsToggles.Length; i++)
        {
            AllAvatarsToggles[i].isOn = false;
        }

        for (int i = 0; i < AllAvatarsToggles.Length; i++)
        {
            if (LocalDB.PlayerAvatar == i)
            {
                AllAvatarsToggles[i].isOn = true;
                break;
            }
        }
    }


    private int RetuActiveToggle()
    {
        for (int i = 0; i < AllAvatarsToggles.Length; i++)
        {
            if (AllAvatarsToggles[i].isOn)
            {
                return i;
            }
        }
        return 0;
    }
}
