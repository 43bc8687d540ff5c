/*
 * Fills the quest details panel from a Quest and then shows it. It sets the translated author,
 * title and message, the money lines with a coin sprite, a bullet list of needed items and the
 * star colours. The quest is kept in currentQuest, so the start button later hands that same quest
 * to the quest manager.
 */
using TMPro;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestDetailsPanel: MonoBehaviour
{
    public Image authorPicture;
    public TMP_Text author;
    public TMP_Text messageTitle;
    public TMP_Text message;
    public TMP_Text moneyForItems;
    public TMP_Text reward;
    public TMP_Text neededItems;
    private Quest currentQuest;
    [Space]
    public GameObject starsParent;
    public List<Image> stars;
    
    public void SetViewData(Quest quest){
        currentQuest = quest;
        authorPicture.sprite = quest.authorPicture;
        author.text = DependencyManager.translationManager.GetTranslationForKey(quest.author);
        messageTitle.text = DependencyManager.translationManager.GetTranslationForKey(quest.messageTitleKey);
        message.text = DependencyManager.translationManager.GetTranslationForKey(quest.messageKey);
        moneyForItems.text = DependencyManager.translationManager.GetTranslationForKey("MoneyForItems") + ": " + quest.moneyForItems.ToString() + " <sprite name=\"CoinIcon\">";
        reward.text = DependencyManager.translationManager.GetTranslationForKey("Reward") + ": " + quest.reward.ToString() + " <sprite name=\"CoinIcon\">";
        // The list is cleared first because the loop below appends to it. Item asset names serve
        // as translation keys.
        neededItems.text = string.Empty;

        foreach (QuestNeededItem neededItem in quest.neededItems){
            neededItems.text += "• " + DependencyManager.translationManager.GetTranslationForKey(neededItem.item.name) + $" x{neededItem.count}\n";
        }

        // The stars row is hidden for unplayed quests. UpdateStars returns early at zero, so those
        // images keep their earlier colours while hidden.
        starsParent.SetActive(quest.passStars > 0);
        UpdateStars(quest.passStars);

        // Resizes the layout now to fit the new text lengths, rather than on a later frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);

        Show();
    }

    private void UpdateStars(int starsAchieved)
    {
        if (starsAchieved == 0) return;

        // Stars below the count turn white and the rest turn black. With 2 stars and 3 images, the
        // first two are white and the third is black.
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
    
    public void Show(){
        gameObject.SetActive(true);
    }

    public void Hide(){
        gameObject.SetActive(false);
    }

    public void StartQuest(){
        Hide();
        // StartQuest on the quest manager sets the same flag again from the same tutorial field.
        TutorialManager.gameplayTutorialPassed = !currentQuest.tutorial;
        DependencyManager.questManager.StartQuest(currentQuest);
    }
}
