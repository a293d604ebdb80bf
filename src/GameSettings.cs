/*
 * Binds the settings panel's controls to LocalDB. Start copies the stored sound, music,
 * notification and language values onto the toggles. The Change* and SetLanguage handlers write
 * control state back as 1/0 flags or as language names. Languages map to indexes 0–4 in the order
 * english, chinese, french, spanish, persian, and that order is kept the same in every switch
 * here.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class GameSettings : ParentMono
{
    public static GameSettings Instance { get; private set; }
    public Dropdown dropDown;
    public Toggle musicToggle;
    public Toggle soundToggle;
    public Toggle localNotificationToggle;
    public Toggle[] languageToggles;

    private void Awake()
    {
        Instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        // Notification and sound toggles are synced only outside the entry scene; the tap count is
        // reset and the language selector is synced in every scene.
        if (SceneManager.GetActiveScene().name != "entry")
        {
            SetLocalNotifyToggleState();
            SetSoundsToggleState();
        }

        LocalDB.TapCount = "0";
        
        SetLanguageSelectorValue();
        
    }

    public void SetLanguage()
    {

        // Maps the dropdown index to a language name; a value outside 0–4 leaves the language
        // unchanged but still prints it.
        switch (dropDown.value)
        {
            case 0:
                {
                    LocalDB.GameLanguage = EnumCollection.Languages.english.ToString();
                    break;
                }

            case 1:
                {
                    LocalDB.GameLanguage = EnumCollection.Languages.chinese.ToString();
                    break;
                }

            case 2:
                {
                    LocalDB.GameLanguage = EnumCollection.Languages.french.ToString();
                    break;
                }

            case 3:
                {
                    LocalDB.GameLanguage = EnumCollection.Languages.spanish.ToString();
                    break;
                }

            case 4:
                {
                    LocalDB.GameLanguage = EnumCollection.Languages.persian.ToString();
                    break;
                }

        }

        print(LocalDB.GameLanguage);
        
    }

    /// <summary>
    /// Same mapping as the dropdown overload, with the index passed in directly, for example from a
    /// toggle.
    /// </summary>
    public void SetLanguage(int index)
    {
        switch (index)
        {
            case 0:
            {
                LocalDB.GameLanguage = EnumCollection.Languages.english.ToString();
                break;
            }

            case 1:
            {
                LocalDB.GameLanguage = EnumCollection.Languages.chinese.ToString();
                break;
            }

            case 2:
            {
                LocalDB.GameLanguage = EnumCollection.Languages.french.ToString();
                break;
            }

            case 3:
            {
                LocalDB.GameLanguage = EnumCollection.Languages.spanish.ToString();
                break;
            }

            case 4:
            {
                LocalDB.GameLanguage = EnumCollection.Languages.persian.ToString();
                break;
            }

        }

        print(LocalDB.GameLanguage);
    }

    public void SetLanguageSelectorValue()
    {

        // Panels with no language toggles skip the sync entirely.
        if (languageToggles.Length == 0) return;

        // Requires LocalDB.GameLanguage to be one of the Languages names, as written by
        // SetLanguage or ResetGame.
        var tempLanguage = (EnumCollection.Languages)Enum.Parse(typeof(EnumCollection.Languages), LocalDB.GameLanguage);

        int index = 0;

        switch (tempLanguage)
        {
            case EnumCollection.Languages.english:
                {
                    index = 0;
                    break;
                }

            case EnumCollection.Languages.chinese:
                {
                    index = 1;
                    break;
                }

            case EnumCollection.Languages.french:
                {
                    index = 2;
                    break;
                }

            case EnumCollection.Languages.spanish:
                {
                    index = 3;
                    break;
                }

            case EnumCollection.Languages.persian:
                {
                    index = 4;
                    break;
                }
        }

        // Exactly one toggle is switched on, the one at the language's index, and every other
        // toggle is switched off; for example, french turns on toggle 2.
        for (int i = 0; i < languageToggles.Length; i++)
        {
            if (i == index)
            {
                languageToggles[i].isOn = true;
                
                continue;
                
            }
            languageToggles[i].isOn = false;
        }
        
    }

    
    /// <summary>
    /// The toggle becomes the stored flag, with 1 for on and 0 for off.
    /// </summary>
    public void ChangeSoundFXState()
    {
        if (soundToggle.isOn)
        {
            LocalDB.SoundFX = 1;
           
        }
        else
        {
            LocalDB.SoundFX = 0;
         
        }
    }

    public void ChangeSoundMusictate()
    {
        if (musicToggle.isOn)
        {
            LocalDB.MusicFX = 1;
           
        }
        else
        {
            LocalDB.MusicFX = 0;
        
        }

        // PlayMusic is called after the flag is saved so that playback reflects the new music
        // setting.
        AudioPlayer.Instance.PlayMusic();
    }

    void  SetSoundsToggleState()
    {
        if (LocalDB.SoundFX == 1)
        {
            soundToggle.isOn = true;
        }
        else
        {
            soundToggle.isOn = false;
        }

        if (LocalDB.MusicFX == 1)
        {
            musicToggle.isOn = true;
        }
        else
        {
            musicToggle.isOn = false;
        }
    }

    public void ChangeLocalNotificationState()
    {
        if (localNotificationToggle.isOn)
        {
            LocalDB.LocalNotifyState = 1;
           
        }
        else
        {
            LocalDB.LocalNotifyState = 0;
          
        }
    }


    /// <summary>
    /// Copies the stored notification flag onto the toggle, treating only the value 1 as on.
    /// </summary>
    void SetLocalNotifyToggleState()
    {
        if (LocalDB.LocalNotifyState == 1)
        {
            localNotificationToggle.isOn = true;
        }
        else
        {
            localNotificationToggle.isOn = false;
        }
    }
}
