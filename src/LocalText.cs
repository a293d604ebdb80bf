/*
 * Fills a UI Text with localized text for a game-text or achievement enum, and sets font, size and
 * spacing for the current language. OnEnable starts Init, which applies these settings, waits one
 * frame and then looks up the text. When ListenForUpdate is set, Init also subscribes to
 * Localization.OnLanguageChanged, so OnLanguageChanged repeats the lookup. Every setter first
 * reapplies the settings, then passes the string through ReturnSortedLines with maximumCharInLine
 * and ignorMaxChars, and through Fa.faConvert, before assigning it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Fa = System.Collections.Fa;

public class LocalText : ParentMono
{
    /// <summary>
    /// Cached on the first SetTextSettings call; every setter goes through that method first, so
    /// none of them runs before the component is fetched.
    /// </summary>
    Text text;
    public EnumCollection.GameText enumType;
    public EnumCollection.achiments achivmentType;
    /// <summary>
    /// Picks which enum drives lookups: true uses achivmentType, false uses enumType.
    /// </summary>
    public bool achivments;
    
    public bool ignorMaxChars;
    public bool ignorOverFlow;
    public int maximumCharInLine = 6;
    public int fontSize = 25;
    public float lineSpace = 1.5f;
    public bool ListenForUpdate = true;

    private void OnEnable()
    {
        StartCoroutine(Init());
    }

    void SetTextSettings()
    {
        // Overflow modes are set only the first time the Text is fetched, while font, size and
        // spacing are reapplied on every call.
        if (text == null)
        {
            text = GetComponent<Text>();
            if (!ignorOverFlow)
            {
                text.horizontalOverflow = HorizontalWrapMode.Overflow;
                text.verticalOverflow = VerticalWrapMode.Overflow;
            }
        }
                
        // Only a stored language equal to the persian enum name selects persianFont; any other
        // value uses OtherLanguageFont.
        if (LocalDB.GameLanguage == EnumCollection.Languages.persian.ToString())
        {
            text.font = GameContent.Instance.persianFont;
        }
        else
        {
            text.font = GameContent.Instance.OtherLanguageFont;
        }

        text.resizeTextForBestFit = true;
        text.fontSize = fontSize;
        text.lineSpacing = lineSpace;
        text.fontStyle = FontStyle.Normal;

    }

    IEnumerator Init()
    {
        SetTextSettings();
        // Deferring one frame lets the Start methods of objects loaded in the same frame, such as
        // Localization's, run before the lookup.
        yield return null;

        // With a NONE or None enum, the text is neither looked up nor subscribed, so a value set
        // through a direct setter stays.
        if (achivments)
        {
            if (achivmentType != EnumCollection.achiments.NONE)
            {
                if (ListenForUpdate)
                {
                    Localization.OnLanguageChanged += OnLanguageChanged;
                }
                SetText_Achivments(achivmentType);
            }
        }
        else
        {
            if (enumType != EnumCollection.GameText.None)
            {
                if (ListenForUpdate)
                {
                    Localization.OnLanguageChanged += OnLanguageChanged;
                }
                SetText(enumType);
            }
        }
    }

    private void OnDisable()
    {
        // Unsubscribing here pairs with the subscription made on each enable, so re-enabling does
        // not attach a second handler.
        if (ListenForUpdate)
        {
            Localization.OnLanguageChanged -= OnLanguageChanged;
        }       
    }
    private void OnDestroy()
    {
        if (ListenForUpdate)
        {
            Localization.OnLanguageChanged -= OnLanguageChanged;
        }
    }

    private void OnLanguageChanged(string value)
    {
        SetTextSettings();

        if (achivments)
        {
            if (achivmentType == EnumCollection.achiments.NONE)
            {
                return;
            }
            SetText_Achivments(achivmentType);
        }
        else
        {
            if (enumType == EnumCollection.GameText.None)
            {
                return;
            }
            SetText(enumType);
        }

    }

    public void SetText(EnumCollection.GameText type)
    {
        SetTextSettings();
        enumType = type;
        string str = ReturnSortedLines(Localization.Instance.ReturnDescription(type), maximumCharInLine, ignorMaxChars);
        text.text = Fa.faConvert(str);
    }
    public void SetDirectText(EnumCollection.GameText type, string value)
    {
        SetTextSettings();
        // Storing the passed enum means that passing None keeps a later language change from
        // replacing this direct value.
        enumType = type;
        string str = ReturnSortedLines(value, maximumCharInLine, ignorMaxChars);
        text.text = Fa.faConvert(str);
    }

    public void SetText_Achivments(EnumCollection.achiments type)
    {
        SetTextSettings();
        achivmentType = type;
        string str = ReturnSortedLines(Localization.Instance.ReturnAchivmentDescription(type), maximumCharInLine, ignorMaxChars);
        text.text = Fa.faConvert(str);
    }
    public void SetDirectText_Achivments(EnumCollection.achiments type, string value)
    {
        SetTextSettings();
        achivmentType = type;
        string str = ReturnSortedLines(value, maximumCharInLine, ignorMaxChars);
        text.text = Fa.faConvert(str);
    }

    /// <summary>
    /// Leaves both stored enums unchanged, so a later language change can overwrite this text with
    /// the stored enum's entry.
    /// </summary>
    public void JustSetText(string value)
    {
        SetTextSettings();
        string str = ReturnSortedLines(value, maximumCharInLine, ignorMaxChars);
        text.text = Fa.faConvert(str);
    }

}
