/*
 * Shows one quest as a list row: author picture and name, translated title, a locked overlay and
 * earned stars. On first use, clicking the row finds the details panel, even if it is inactive,
 * and passes it this row's quest.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class QuestEntry: View<Quest>
{
    public InteractiveButton entry;
    public Image authorPicture;
    public TMP_Text authorName;
    public TMP_Text messageTitle;
    public GameObject lockedLayer;
    [Space]
    public GameObject starsParent;
    public List<Image> stars;
    [Space]
    private QuestDetailsPanel questDetailsPanel;
    
    public override void SetViewData(Quest data){
        base.SetViewData(data);
        authorPicture.sprite = data.authorPicture;
        authorName.text = DependencyManager.translationManager.GetTranslationForKey(data.author);
        messageTitle.text = DependencyManager.translationManager.GetTranslationForKey(data.messageTitleKey);

        // OnDestroy removes this listener when the row is destroyed.
        entry.onInteractionFinished.AddListener(ShowQuestDetailsPanel);
        entry.gameObject.SetActive(true);

        // The overlay only covers the row. QuestManager.StartQuest checks the prerequisite
        // separately through IsFinished.
        lockedLayer.SetActive(data.availableAfter != null && !data.availableAfter.questPassed);

        starsParent.SetActive(data.passStars > 0);
        UpdateStars(data.passStars);
    }

    private void OnDestroy()
    {
        entry.onInteractionFinished.RemoveListener(ShowQuestDetailsPanel);
    }

    public void ShowQuestDetailsPanel(){
        if (questDetailsPanel == null)
        {
            // The search runs only while no panel is cached, and the result is kept in
            // questDetailsPanel.
            questDetailsPanel = FindObjectOfType<QuestDetailsPanel>(true);
        }
        questDetailsPanel.SetViewData(this.Model);
    }

    private void UpdateStars(int starsAchieved)
    {
        if (starsAchieved == 0) return;

        for (int i = 0; i < stars.Count; i++)
        {
            if (i < starsAchieved)
            {
                stars[i].color = Color.white;
            }
            else
            {
                stars[i].color = Color.black;
            }
        }
    }
}
