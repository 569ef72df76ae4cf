using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts and fonts of the chosen language, kept across scenes. The language id is the index of the
/// language in the settings dropdown and is saved as "CurrentLanguageID". The texts come from the
/// resource "Localization": one line per key, tab-separated, the key then the text of each language
/// id in order (0 English, 1 Arabic); a language without its own text shows the English one.
/// </summary>
public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager Instance { get; private set; }

    public Font NotoFontEastern;
    public Font NotoFontARABIC;
    public Font NotoFontTHAI;
    public Font CocogooseFont;

    private readonly Dictionary<string, string[]> texts = new Dictionary<string, string[]>();

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);

        string data = Resources.Load<TextAsset>("Localization").text;
        foreach (string line in data.Split('\n'))
        {
            if (line.Length == 0 || line.StartsWith("#"))
                continue;

            string[] columns = line.TrimEnd('\r').Split('\t');
            texts[columns[0]] = columns;
        }
    }

    // A key missing from the data file shows as itself.
    public string GetText(string key)
    {
        string[] columns;
        if (!texts.TryGetValue(key, out columns))
            return key;

        int column = GetCurrentLanguage() + 1;
        return column < columns.Length ? columns[column] : columns[1];
    }

    /// <summary>
    /// The same rule as LocalizationUIText: ids 4, 5, 9, 10 and 16 take the Eastern font, 1 the
    /// Arabic font, 15 the Thai font, any other the default font.
    /// </summary>
    public Font GetFont()
    {
        int id = GetCurrentLanguage();

        if (id == 4 || id == 5 || id == 9 || id == 10 || id == 16)
            return NotoFontEastern;
        if (id == 1)
            return NotoFontARABIC;
        if (id == 15)
            return NotoFontTHAI;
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
