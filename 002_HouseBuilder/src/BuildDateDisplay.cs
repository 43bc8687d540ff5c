/*
 * Shows the build date on a text label at startup by reading the BuildData text asset from
 * Resources and inserting it into the translated "Version" string.
 */
using UnityEngine;
using TMPro;

public class BuildDateDisplay : MonoBehaviour
{
    public TMP_Text buildDateText;

    private void Start()
    {
        string dateFromFile = LoadBuildDate();

        buildDateText.text = DependencyManager.translationManager.GetTranslationForKeyWithParameter("Version", dateFromFile);
    }

    private string LoadBuildDate()
    {
        TextAsset textAsset = Resources.Load<TextAsset>("BuildData");
        if (textAsset != null)
        {
            return textAsset.text;
        }
        else
        {
            Debug.LogWarning("Nie znaleziono pliku BuildData.txt w Resources.");
            // The fallback text keeps the label filled when the asset is missing.
            return "Unknown Build Date";
        }
    }

}
