/*
 * Asset that holds translation categories and returns the text for a key in the current language.
 * The key is compared without regard to case, and categories are searched in list order, so the
 * first category holding the key wins. A missing key or an unhandled language logs an error and
 * returns an empty string.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Translations/Dictionary")]
public class TranslationsDictionary : ScriptableObject
{
    public List<TranslationCategory> translations;

    public string GetTranslation(string translateKey)
    {
        translateKey = translateKey.ToUpper();
        TranslationEntry translationEntry = null;
        foreach (var item in translations)
        {
            // Find returns null when this category lacks the key, and the search moves on to the
            // next category.
            translationEntry = item.translations.Find(key => key.translateKey.ToUpper() == translateKey);
            if (translationEntry == null) continue;

            switch (TranslationManager.currentLanguage)
            {
                case Language.English:
                    return translationEntry.english;
                case Language.Spanish:
                    return translationEntry.spanish;
                case Language.German:
                    return translationEntry.german;
                case Language.French:
                    return translationEntry.french;
                case Language.Italian:
                    return translationEntry.italian;
                case Language.Polish:
                    return translationEntry.polish;
                default:
                    Debug.LogError("MissingTraslation for key " + translateKey);
                    return string.Empty;
            }
        }

        // Return an empty string if the translation key was not found
        Debug.LogError("MissingTraslation for key " + translateKey);
        return string.Empty;
    }

    public string GetTranslationWithParameter(string translateKey, string parameter)
    {
        // Lowercase {x} is replaced when present; otherwise uppercase {X} is, and text with
        // neither placeholder comes back unchanged. Each branch calls GetTranslation again,
        // repeating the lookup.
        if (GetTranslation(translateKey).Contains("{x}")) return GetTranslation(translateKey).Replace("{x}", parameter);

        return GetTranslation(translateKey).Replace("{X}", parameter);
    }
}
