using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialEntry : View<Tutorial>
{
    public Image    icon;
    [Space]
    public TMP_Text title;

    private TutorialDetailsView tutorialDetailsView;

    public override void SetViewData(Tutorial data)
    {
        base.SetViewData(data);
        // Passing true also finds the details view while it is hidden, which Hide causes.
        tutorialDetailsView = FindObjectOfType<TutorialDetailsView>(true);
        // Tip tutorials get no entry content, but their Model and details view are set, so the
        // entry still opens them.
        if (data is TipTutorial)
        {
            return;
        }
        if (data is FullScreenTutorial fullScreenTutorial)
        {
            // The title is the translated text of the first page.
            title.text = DependencyManager.translationManager.GetTranslationForKey(fullScreenTutorial.fullScreenPages[0].contentTranslationKey);
        }
        icon.sprite = data.tutorialIcon == null ? tutorialDetailsView.defaultTutorialIcon : data.tutorialIcon;
    }

    public void ShowTutorial()
    {
        tutorialDetailsView.SetViewData(Model, tutorialDetailsView.GetTutorialIndex(Model));
    }
}
