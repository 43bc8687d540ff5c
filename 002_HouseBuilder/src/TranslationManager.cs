using UnityEngine;

/// <summary>
/// Looks keys up in the translations dictionary in the current language.
/// </summary>
public class TranslationManager : MonoBehaviour
{
    /// <summary>
    /// Static, so the dictionary reads it directly; English is the default.
    /// </summary>
    public static Language currentLanguage;

    [SerializeField] private TranslationsDictionary translationsDictionary;

    public string GetTranslationForKey(string key)
    {
        return translationsDictionary.GetTranslation(key);
    }

    public string GetTranslationForKeyWithParameter(string key, string parameter)
    {
        return translationsDictionary.GetTranslationWithParameter(key, parameter);
    }

    /// <summary>
    /// Texts already shown keep their language; each later lookup uses the new one.
    /// </summary>
    public void SetLanguage(Language language)
    {
        currentLanguage = language;
    }
}
