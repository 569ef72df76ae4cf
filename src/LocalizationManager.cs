using UnityEngine;

/// <summary>
/// Texts and fonts of the chosen language. The language id is the index of the language in the
/// settings dropdown and is saved as "CurrentLanguageID".
/// </summary>
public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager Instance { get; private set; }

    public Font NotoFontEastern;
    public Font NotoFontARABIC;
    public Font NotoFontTHAI;
    public Font CocogooseFont;

    void Awake()
    {
        Instance = this;
    }

    public string GetText(string key)
    {
        return key;
    }

    public Font GetFont()
    {
        return CocogooseFont;
    }

    public int GetCurrentLanguage()
    {
        return EncryptedPlayerPrefs.GetInt("CurrentLanguageID", 0);
    }

    public void SetCurrentLanguage(int languageId)
    {
        EncryptedPlayerPrefs.SetInt("CurrentLanguageID", languageId);
    }
}
