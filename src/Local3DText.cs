/*
 * Shows a localized label on a 3D TextMesh. On enable it applies the configured font size, picks
 * the Persian font or the other-language font from the stored game language, matches the renderer
 * material to that font, and writes the text for textTyp3D. When ListenForUpdate is set, it
 * subscribes to language changes and repeats the font swap and text refresh; the same flag guards
 * the unsubscribe on disable and on destroy.
 */
using UnityEngine;
using Fa = System.Collections.Fa;

public class Local3DText : ParentMono{
    TextMesh textMesh;
    public bool ListenForUpdate;
    public EnumCollection.Game3dText textTyp3D;

    public int fontSize;
    public int maximumCharInLine = 6;

    private void OnEnable()
    {
        textMesh = GetComponent<TextMesh>();
        if (textMesh != null)
        {
            textMesh.fontSize = fontSize;
        }

        if (LocalDB.GameLanguage == EnumCollection.Languages.persian.ToString())
        {
            textMesh.font = GameContent.Instance.persianFont;
        }
        else
        {
            textMesh.font = GameContent.Instance.OtherLanguageFont;
        }
        MeshRenderer myMesh = GetComponent<MeshRenderer>();
        // The renderer is given the material of the font just assigned, so it draws with that
        // font's glyph texture.
        myMesh.material = textMesh.font.material;
        SetText(textTyp3D);
        if (ListenForUpdate)
            Localization.OnLanguageChanged += OnLanguageChanged;
    }

    private void OnDisable()
    {
        if (ListenForUpdate)
            Localization.OnLanguageChanged -= OnLanguageChanged;
    }
    private void OnDestroy()
    {
        if (ListenForUpdate)
            Localization.OnLanguageChanged -= OnLanguageChanged;
    }
    private void OnLanguageChanged(string value)
    {
        if(textMesh == null)
        {
            textMesh = GetComponent<TextMesh>();
        }
        if (LocalDB.GameLanguage == EnumCollection.Languages.persian.ToString())
        {
            textMesh.font = GameContent.Instance.persianFont;
        }
        else
        {
            textMesh.font = GameContent.Instance.OtherLanguageFont;
        }
        MeshRenderer myMesh = GetComponent<MeshRenderer>();
        myMesh.material = textMesh.font.material;
        // A label of type None keeps its current text on a language change; only its font is
        // swapped.
        if (textTyp3D == EnumCollection.Game3dText.None)
            return;
        SetText(textTyp3D);
    }

    public void SetText( EnumCollection.Game3dText type)
    {
        if(textMesh == null)
        {
            textMesh = GetComponent<TextMesh>();
        }
        textTyp3D = type;
        // Wraps the localized description at maximumCharInLine characters per line (6 by default)
        // before the Fa conversion.
        var sortedLines = ReturnSortedLines(Localization.Instance.Return3DDescription(type),maximumCharInLine, false);
        textMesh.text = $"{Fa.faConvert(sortedLines)}";
    }
}
