/*
 * Starts tutorials by name. Each request first closes both tutorial views. It stops there if the
 * gameplay tutorial is passed and hints are off. Otherwise it finds the tutorial and hands it to
 * the view matching its type, as long as it is repeatable or not yet seen. Optional start and
 * finish actions are stored on the tutorial itself, and the start action runs right after the view
 * is prepared. The active tutorial is kept in a static field that IsCurrentTutorial checks.
 */
using UnityEngine.Events;

public class TutorialManager : Singleton<TutorialManager>
{
    public TutorialList         tutorialList;
    
    public TipTutorialView      tipTutorialView;
    public FullScreenTutorialView    fullScreenTutorialView;
    public ConnectionTipView connectionTipView;

    public static bool gameplayTutorialPassed = false;
    /// <summary>
    /// Static and shared by every instance. HideTutorial clears it, but a found tutorial that is
    /// skipped as already seen stays set, so IsCurrentTutorial still matches it.
    /// </summary>
    public static Tutorial currentTutorial;

    public void ShowTutorial(string tutorialName, UnityAction startAction = null, UnityAction finishAction = null)
    {
        // as you can call new tutorials when we are still executing old ones, we will cleanup everything before starting new tutorial
        HideTutorial();
        // if we completed basic tutorial in level and user has turned off hints, we should not show more tutorials
        if (gameplayTutorialPassed && !DependencyManager.settingsManager.ShowHints)
        {
            return;
        }
        currentTutorial = tutorialList.GetTutorial(tutorialName);
        if (currentTutorial != null)
        {
            if (currentTutorial.repeatable || !currentTutorial.alreadySeen)
            {
                if (currentTutorial is FullScreenTutorial fullScreenTutorial)
                {
                    fullScreenTutorialView.PrepareFullScreenTutorial(fullScreenTutorial);
                }
                else
                {
                    if (currentTutorial is TipTutorial tipTutorial)
                    {
                        tipTutorialView.PrepareTutorial(tipTutorial);
                    }
                }
                
                // A null argument keeps whatever action an earlier call stored on the tutorial;
                // only a newly passed start action is invoked here.
                if (startAction != null)
                {
                    currentTutorial.startAction = startAction;
                    currentTutorial.startAction.Invoke();
                }
                if (finishAction != null)
                {
                    currentTutorial.finishAction = finishAction;
                }
            }
        }
    }

    public void HideTutorial()
    {
        currentTutorial = null;
        tipTutorialView.CloseTutorial();
        fullScreenTutorialView.CloseTutorial();
    }

    public bool IsCurrentTutorial(string tutorialName)
    {
        if (currentTutorial == null)
        {
            return false;
        }
        return currentTutorial.tutorialName == tutorialName;
    }
}
