/*
 * Holds the per-language text tables and answers lookups by enum for game text, achievements, 3D
 * text, in-app products and sharing. SetLanguageDB picks the languageDB entry whose language
 * matches LocalDB.GameLanguage. It runs from Start, and lazily from any lookup that finds no
 * selection. It then raises the static OnLanguageChanged event that LocalText instances listen to.
 * Each enum lookup scans its list for the first matching entry. Null text, missing entries and
 * caught exceptions all become an empty string, after logging.
 */
using UnityEngine;
using Fa = System.Collections.Fa;

public class Localization : MonoBehaviour
{
    /// <summary>
    /// Static, so listeners can subscribe before any Localization instance exists; the string
    /// argument carries no language information.
    /// </summary>
    public static System.Action<string> OnLanguageChanged;
    public static Localization Instance { get; private set; }
    public LanguageDB[] languageDB;
    /// <summary>
    /// Stays null until SetLanguageDB finds a matching entry.
    /// </summary>
    LanguageDB selectedLanguageDB;
    private void Awake()
    {
        Instance = this;
        // Keeps at least one handler attached, so the unconditional Invoke in SetLanguageDB does
        // not throw for want of subscribers.
        OnLanguageChanged += OnLanguagechanged;
    }

    void Start()
    {
        SetLanguageDB();
    }

    private void OnDestroy()
    {
        OnLanguageChanged -= OnLanguagechanged;
    }

    private void OnLanguagechanged(string value)
    {
    }

    /// <summary>
    /// Parses the stored language name on every iteration: for example, "persian" becomes
    /// Languages.persian and selects the entry with that language. A name that is not an enum
    /// member, a null languageDB, or an exception from any listener is logged and rethrown as the
    /// generic no-database exception. With no match, the earlier selection is kept and no event is
    /// raised. Several matches raise the event once each, and the last one wins.
    /// </summary>
    public void SetLanguageDB()
    {
        try
        {
            foreach (var item in languageDB)
            {
                if (item.language == (EnumCollection.Languages) System.Enum.Parse(typeof(EnumCollection.Languages), LocalDB.GameLanguage))
                {
                    selectedLanguageDB = item;
                    OnLanguageChanged.Invoke("languagChanged");
                }
            }
        }
        catch (System.Exception e)
        {
            print(e.Message);
            throw new System.Exception("there is no database for selected language");
        }
    }

    public LanguageDB ReturnLanguageDB() { return selectedLanguageDB;}

    /// <summary>
    /// Exceptions from the lazy SetLanguageDB call land in this catch, so callers get an empty
    /// string instead of an exception.
    /// </summary>
    public string ReturnDescription(EnumCollection.GameText textEnum)
    {
        try
        {
            string returned_text = string.Empty;
            if (selectedLanguageDB == null)
            {
                SetLanguageDB();
            }

            returned_text = ReturnGameText(textEnum);

            if (string.IsNullOrEmpty(returned_text))
            {
                return string.Empty;
            }
            return returned_text;

        }
        catch (System.Exception e)
        {
            Debug.LogError("there was no text in this language for sent enum\n" + e.Message);
        }

        return string.Empty;
    }

    /// <summary>
    /// The first match wins, so a duplicate enum entry later in messageList is never returned; a
    /// null selection throws inside the try and gives an empty string.
    /// </summary>
    string ReturnGameText(EnumCollection.GameText textEnum)
    {
        try
        {
            for (int i = 0; i < selectedLanguageDB.messageList.Count; i++)
            {
                if (selectedLanguageDB.messageList[i].enumName == textEnum)
                {
                    return selectedLanguageDB.messageList[i].text;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
        }
        return string.Empty;
    }

    /// <summary>
    /// Unlike the other lookups, this one neither selects a database lazily nor catches errors, so
    /// a bad index or a null selection throws to the caller.
    /// </summary>
    public string ElemanName(int elemanIndex) => selectedLanguageDB.AllElemansNames[elemanIndex];


    public string ReturnAchivmentDescription(EnumCollection.achiments achive)
    {
        try
        {
            string returned_text = string.Empty;
            if (selectedLanguageDB == null)
            {
                SetLanguageDB();
            }

            returned_text = ReturnAchivmentText(achive);

            if (string.IsNullOrEmpty(returned_text))
            {
                return string.Empty;
            }
            return returned_text;

        }
        catch (System.Exception e)
        {
            Debug.LogError("there was no text in this language for sent enum\n" + e.Message);
        }

        return string.Empty;
    }

    string ReturnAchivmentText(EnumCollection.achiments achive)
    {
        try
        {
            for (int i = 0; i < selectedLanguageDB.achivmentList.Count; i++)
            {
                if (selectedLanguageDB.achivmentList[i].achivment == achive)
                {
                    return selectedLanguageDB.achivmentList[i].text;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
        }
        return string.Empty;
    }

    public string Return3DDescription(EnumCollection.Game3dText textEnum)
    {
        try
        {
            string returned_text = string.Empty;
            if (selectedLanguageDB == null)
            {
                SetLanguageDB();
            }

            returned_text = Return3DGameText(textEnum);

            if (string.IsNullOrEmpty(returned_text))
            {
                return string.Empty;
            }
            return returned_text;

        }
        catch (System.Exception e)
        {
            Debug.LogError("there was no text in this language for sent enum\n" + e.Message);
        }

        return string.Empty;
    }

    string Return3DGameText(EnumCollection.Game3dText tex3DtEnum)
    {
        try
        {
            for (int i = 0; i < selectedLanguageDB.message3DList.Count; i++)
            {
                if (selectedLanguageDB.message3DList[i].enumName == tex3DtEnum)
                {
                    return selectedLanguageDB.message3DList[i].text;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
        }
        return string.Empty;
    }
    /// <summary>
    /// Stops at the first entry with the same inAddType; no match, or a null description, returns
    /// an empty string.
    /// </summary>
    public string ReturnInAppDescription(EnumCollection.inAppType type)
    {
        string str = string.Empty;
        try
        {
            if (selectedLanguageDB == null)
            {
                SetLanguageDB();
            }

            for (int i = 0; i < selectedLanguageDB.inAppDescriptionList.Count; i++)
            {
                if (selectedLanguageDB.inAppDescriptionList[i].inAddType == type)
                {
                    str = selectedLanguageDB.inAppDescriptionList[i].description;

                    if (string.IsNullOrEmpty(str))
                    {
                        str = string.Empty;
                    }
                    break;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
        }

        return str;
    }

    /// <summary>
    /// Same search as ReturnInAppDescription but reads valueExtentionText; the catch also resets
    /// the result to empty.
    /// </summary>
    public string ReturnInAppValueExtention(EnumCollection.inAppType type)
    {
        string str = string.Empty;
        try
        {
            if (selectedLanguageDB == null)
            {
                SetLanguageDB();
            }

            for (int i = 0; i < selectedLanguageDB.inAppDescriptionList.Count; i++)
            {
                if (selectedLanguageDB.inAppDescriptionList[i].inAddType == type)
                {
                    str = selectedLanguageDB.inAppDescriptionList[i].valueExtentionText;

                    if (string.IsNullOrEmpty(str))
                    {
                        str = string.Empty;
                    }
                    break;
                }
            }
        }
        catch (System.Exception e)
        {
            str = string.Empty;
            Debug.LogError(e.Message);
        }

        return str;
    }

    /// <summary>
    /// Returns shareDescription as stored, without the empty-string substitution the enum lookups
    /// apply; only a caught exception gives the empty default.
    /// </summary>
    public string ReturnShareDescription()
    {
        string str = string.Empty;
        try
        {
            if (selectedLanguageDB == null)
            {
                SetLanguageDB();
            }
            str = selectedLanguageDB.shareDescription;
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
        }

        return str;
    }
    /// <summary>
    /// Same pattern as ReturnShareDescription, reading shareUrl.
    /// </summary>
    public string ReturnShareUrl()
    {
        string str = string.Empty;
        try
        {
            if (selectedLanguageDB == null)
            {
                SetLanguageDB();
            }
            str = selectedLanguageDB.shareUrl;
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
        }

        return str;
    }
}
