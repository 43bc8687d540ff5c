/*
 * Shows the mid-quest result panel when one or two stars are reached, so the player can keep
 * playing or end with the current score. ShowPanel frees the cursor and hides the inventory, and
 * HandleContinue restores both. HandleFinish settles passStars from the completed levels, saves
 * it, records the elapsed time and loads the main menu. Both read the quest from the static
 * QuestManager.currentQuest.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using EssentialAssets.UI;

public class QuestFinishView : Singleton<QuestFinishView>
{
    public Image oneStarImage;
    public Image twoStarsImage;
    [Space]
    public List<Image> stars;
    [Space]
    [SerializeField]
    private CanvasOverlay canvasOverlay;
    
    void Start()
    {
        // The panel starts closed, and QuestManager opens it through ShowPanel.
        HidePanel();
    }

    private void UpdateView()
    {
        if (QuestManager.currentQuest == null)
        {
            Debug.LogError("Brak aktywnego questa w QuestManagerze.");
            return;
        }
        Quest currentQuest = QuestManager.currentQuest;
        // At most one badge image shows, matching 1 or 2 stars. At 0 or 3 both stay hidden.
        oneStarImage.gameObject.SetActive(currentQuest.passStars == 1);
        twoStarsImage.gameObject.SetActive(currentQuest.passStars == 2);
        UpdateStars(currentQuest.passStars);
    }

    private void UpdateStars(int starsAchieved)
    {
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

    public void ShowPanel()
    {
        UpdateView();
        canvasOverlay.ForceOpen();
        DependencyManager.audioManager.PlaySound(Sound.QuestCompleted);
        Singleton<InventoryController>.Instance.gameObject.SetActive(false);
        Singleton<Crosshair>.Instance.SetCursorActivity(true);
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    public void HidePanel()
    {
        canvasOverlay.Close();
    }

    public void HandleContinue()
    {
        HidePanel();
        Singleton<InventoryController>.Instance.gameObject.SetActive(true);
        Singleton<Crosshair>.Instance.SetCursorActivity(false);
        Debug.Log("Kontynuowanie questa...");
    }

    public void HandleFinish()
    {
        if (QuestManager.currentQuest == null)
        {
            Debug.LogError("Brak aktywnego questa do zakoñczenia.");
            return;
        }
        Quest currentQuest = QuestManager.currentQuest;
        // TwoStars is checked first so the higher score wins. If neither level is done, passStars
        // keeps its current value.
        if (currentQuest.IsLevelCompleted(QuestObjectiveLevel.TwoStars))
        {
            currentQuest.passStars = 2;
        }else if (currentQuest.IsLevelCompleted(QuestObjectiveLevel.OneStar))
        {
            currentQuest.passStars = 1;
        }
        currentQuest.MarkAsCompleted();
        // The time runs from the moment QuestManager.StartQuest set questStartTime up to now.
        DependencyManager.statsManager.SetCompletionTime(System.DateTime.Now - DependencyManager.questManager.questStartTime);
        DependencyManager.sceneLoader.LoadScene(Scene.MainMenu);
    }
}
