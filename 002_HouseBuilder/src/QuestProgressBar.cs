/*
 * Shows the active quest's progress as a slider and percentage of finished objectives, plus a
 * panel listing each unfinished objective. In Start it subscribes to the current quest's
 * onObjectiveChanged and rebuilds everything on each change. It also plays a sound when the quest
 * is fully completed. An input action slides the objectives panel between two anchored positions
 * and reports the new state through onStateChanged. With no active quest the object disables
 * itself at Start.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class QuestProgressBar : Singleton<QuestProgressBar>
{
    [SerializeField]
    private Slider progressBar;
    [SerializeField]
    private TMP_Text progressText;
    [Space]
    [SerializeField]
    private QuestObjectiveEntry objectiveEntryPrefab;
    [SerializeField]
    private Transform objectivesParent;

    [SerializeField]
    private float progressUpdateDuration = 0.5f;
    private Coroutine animateProgressCoroutine;
    private List<QuestObjectiveEntry> objectiveEntries = new List<QuestObjectiveEntry>();
    private bool isAnimating = false;
    [Space]
    [SerializeField]protected InputActionReference toggleActionReference;
    [SerializeField] private RectTransform objectivePanel;
    [SerializeField] private Vector3 showPosition;
    [SerializeField] private Vector3 hidePosition;

    private bool isActive = true;
    public bool IsActive => isActive;
    
    public UnityEvent<bool> onStateChanged;

    public virtual void Awake(){
        if(toggleActionReference){
            // OnDestroy removes the handler, so the action keeps no reference to this object
            // after it is destroyed.
            toggleActionReference.action.performed += Toggle;
        } 
    }
    
    private void Start()
    {
        // With no active quest nothing is subscribed here.
        if (QuestManager.currentQuest == null){
            gameObject.SetActive(false);
            return;
        }

        UpdateProgress();
        QuestManager.currentQuest.onObjectiveChanged.AddListener(UpdateProgress);
        QuestManager.currentQuest.onQuestCompleted.AddListener(PlayCompletedQuestEffects);
    }

    private void OnDestroy()
    {
        if(toggleActionReference){
            toggleActionReference.action.performed -= Toggle;
        }
        if (QuestManager.currentQuest == null){
            return;
        }
        QuestManager.currentQuest.onObjectiveChanged.RemoveListener(UpdateProgress);
        QuestManager.currentQuest.onQuestCompleted.RemoveListener(PlayCompletedQuestEffects);
    }

    public void UpdateProgress()
    {
        if (QuestManager.currentQuest != null)
        {

            float progress = 0f;

            // Entries are rebuilt from scratch on every change rather than updated in place.
            foreach (var entry in objectiveEntries)
            {
                Destroy(entry.gameObject);
            }
            objectiveEntries.Clear();

            foreach (var objective in QuestManager.currentQuest.objectives)
            {
                if (objective.IsCompleted)
                {
                    // Objectives set to zero required are complete but count neither in progress
                    // nor in the total below.
                    if (objective.requiredAmount != 0)
                    {
                        progress++;
                    }
                }
                else
                {
                    // Only unfinished objectives get a row, so a row disappears once its objective
                    // is done.
                    var newEntry = Instantiate(objectiveEntryPrefab, objectivesParent);
                    newEntry.SetEntry(objective);
                    objectiveEntries.Add(newEntry);
                }
            }
            // For example, 2 filled out of 4 objectives gives 0.5 and shows 50%. Zero counted
            // objectives divide by zero and give NaN.
            progress = progress / QuestManager.currentQuest.objectives.FindAll(objective => objective.requiredAmount != 0).Count;

            // A new change stops the running animation. The new one starts from the slider's
            // current value, so the bar does not jump.
            if (isAnimating && animateProgressCoroutine != null)
            {
                StopCoroutine(animateProgressCoroutine);
            }
            animateProgressCoroutine = StartCoroutine(AnimateProgressBar(progress));

            // A progress of 0.5 gives 50. The text updates at once while the slider animates.
            int progressPercent = Mathf.RoundToInt(progress * 100);
            if (progressText != null)
            {
                progressText.text = $"{progressPercent}%";
            }
        }
    }

    private IEnumerator AnimateProgressBar(float targetProgress)
    {
        isAnimating = true;
        // The value is interpolated from here to the target over progressUpdateDuration.
        // Mathf.Lerp clamps a ratio above 1, and the assignment after the loop lands exactly on
        // the target.
        float initialProgress = progressBar.value;
        float elapsedTime = 0f;

        while (elapsedTime < progressUpdateDuration)
        {
            elapsedTime += Time.deltaTime;
            progressBar.value = Mathf.Lerp(initialProgress, targetProgress, elapsedTime / progressUpdateDuration);
            yield return null;
        }

        progressBar.value = targetProgress;
        isAnimating = false;
    }

    private void PlayCompletedQuestEffects(){
        DependencyManager.audioManager.PlaySound(Sound.QuestCompleted);
    }

    public void Toggle(InputAction.CallbackContext context)
    {
        if(IsActive){
            Hide();
        }else{
            Show();
        }
        DependencyManager.audioManager.PlaySound(Sound.ShowHideMissionObjectivesPanel);
    }
    
    public virtual void Hide(){
        // isActive changes before the tween finishes, so onStateChanged listeners receive the
        // target state.
        isActive = false;
        objectivePanel.DOAnchorPos(hidePosition, 0.7f);
        onStateChanged.Invoke(IsActive);
    }

    public virtual void Show(){
        isActive = true;
        objectivePanel.DOAnchorPos(showPosition, 0.5f);
        onStateChanged.Invoke(IsActive);
    }
}
