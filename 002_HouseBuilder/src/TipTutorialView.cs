/*
 * Shows a tip tutorial in a small window with page text, an optional item icon, and page dots when
 * there is more than one page. PrepareTutorial makes the given tip the manager's current tutorial,
 * marks it seen and shows the window. The bound input actions page and close only after the
 * gameplay tutorial is passed and while the window is active, which is also when the controls
 * label appears. The public CloseTutorial has no such gate. Paging wraps to the first page rather
 * than closing.
 */
using EssentialAssets.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.InputSystem;

public class TipTutorialView : MonoBehaviour
{
    public TMP_Text tutorialText;
    [SerializeField] protected InputActionReference nextPageActionReference;
    [SerializeField] protected InputActionReference hideTutorialActionReference;
    
    [Space][SerializeField] private Transform bulbIcon;

    [Space]private int pageNumber;
    private int currentPage;

    private TipTutorialPage currentTutorialPage;
    
    [SerializeField] private Image dotPrefab;
    [SerializeField] private Transform dotsParent;
    private Image[] dots;

    [Space][SerializeField] private GameObject tipControlsLabel;

    [Space][SerializeField] private GameObject itemWindow;
    [SerializeField] private Image itemIcon;

    /// <summary>
    /// The subscriptions last from Awake to OnDestroy, whether or not the window is shown, so the
    /// handlers below check the window's own state before acting.
    /// </summary>
    public virtual void Awake()
    {
        if (nextPageActionReference)
        {
            nextPageActionReference.action.performed += LoadNextPage;
        }

        if (hideTutorialActionReference)
        {
            hideTutorialActionReference.action.performed += CloseTutorial;
        }
    }

    private void OnDestroy()
    {
        if (nextPageActionReference)
        {
            nextPageActionReference.action.performed -= LoadNextPage;
        }

        if (hideTutorialActionReference)
        {
            hideTutorialActionReference.action.performed -= CloseTutorial;
        }
    }

    public void PrepareTutorial(TipTutorial tutorial)
    {
        // Unlike the full-screen view, this sets the current tutorial itself before any page is
        // read.
        TutorialManager.currentTutorial = tutorial;
        TutorialManager.currentTutorial.alreadySeen = true;
        pageNumber = tutorial.tutorialPages.Count;
        CreateDots();
        SetCurrentPage(0);
        gameObject.SetActive(true);
        DependencyManager.audioManager.PlaySound(Sound.ShowTutorialWindow);
        // The controls hint appears only when the input actions are live, which is after the
        // gameplay tutorial is passed.
        tipControlsLabel.SetActive(TutorialManager.gameplayTutorialPassed);
        AnimateBulbIcon();
    }

    private void CreateDots()
    {
        foreach (Transform child in dotsParent)
        {
            Destroy(child.gameObject);
        }

        // With zero or one page no dots are made and the dots array is left as it was.
        // SetCurrentPage highlights only when there are two or more pages, so that array is not
        // read in this case.
        if (pageNumber <= 1)
        {
            return;
        }

        dots = new Image[pageNumber];
        for (int i = 0; i < pageNumber; i++)
        {
            dots[i] = Instantiate(dotPrefab, dotsParent);
        }
    }

    private void HighlightCurrentDot()
    {
        for (int i = 0; i < dots.Length; i++)
        {
            if (i == currentPage)
            {
                dots[i].color = Color.white;
            }
            else
            {
                dots[i].color = Color.gray;
            }
        }
    }
    
    private void LoadNextPage(InputAction.CallbackContext context)
    {
        // A closed window has no tip tutorial of its own to page through.
        if (!TutorialManager.gameplayTutorialPassed || !gameObject.activeSelf)
        {
            return;
        }

        // Wraps instead of closing: with 3 pages, a step from index 2 goes back to 0.
        currentPage++;
        if (currentPage >= pageNumber)
        {
            currentPage = 0;
        }
            
        SetCurrentPage(currentPage);
    }
    
    private void CloseTutorial(InputAction.CallbackContext context)
    {
        // A closed window leaves the current tutorial, which may be a full-screen one, to its view.
        if (!TutorialManager.gameplayTutorialPassed || !gameObject.activeSelf)
        {
            return;
        }

        // The window is hidden before finishAction runs.
        gameObject.SetActive(false);
                
        if (TutorialManager.currentTutorial == null)
        {
            return;
        }
                
        if (TutorialManager.currentTutorial.finishAction != null)
        {
            TutorialManager.currentTutorial.finishAction();
        }

        // The check above already requires the gameplay tutorial to be passed, so the reference is
        // always cleared here.
        TutorialManager.currentTutorial = null;
    }
    
    /// <summary>
    /// Close without the input gate. It clears the current tutorial only once the gameplay tutorial
    /// is passed.
    /// </summary>
    public void CloseTutorial()
    {
        gameObject.SetActive(false);
        
        if (TutorialManager.currentTutorial == null)
        {
            return;
        }
                
        if (TutorialManager.currentTutorial.finishAction != null)
        {
            TutorialManager.currentTutorial.finishAction();
        }

        if (TutorialManager.gameplayTutorialPassed)
        {
            TutorialManager.currentTutorial = null;
        }
    }

    private void SetCurrentPage(int value)
    {
        currentPage = value;
        // Pages come from the manager's current tutorial, which PrepareTutorial set to this tip.
        TipTutorial tutorial = TutorialManager.currentTutorial as TipTutorial;
        currentTutorialPage = tutorial.tutorialPages[currentPage];
        tutorialText.text = DependencyManager.translationManager.GetTranslationForKey(currentTutorialPage.pageTranslationKey);

        // The item window shows the described item's icon and is hidden for pages without an item.
        if (currentTutorialPage.itemToDescribe == null)
        {
            itemWindow.SetActive(false);
        }
        else
        {
            itemIcon.sprite = currentTutorialPage.itemToDescribe.icon;
            itemWindow.SetActive(true);
        }

        if (pageNumber > 1)
        {
            HighlightCurrentDot();
        }
    }
    
    private void AnimateBulbIcon()
    {
        // Same three 0.2 s pulses to 1.2 scale as the full-screen view, 1.2 s in all.
        Sequence sequence = DOTween.Sequence();
        sequence.Append(bulbIcon.DOScale(1.2f, 0.2f));
        sequence.Append(bulbIcon.DOScale(1f, 0.2f));
        sequence.Append(bulbIcon.DOScale(1.2f, 0.2f));
        sequence.Append(bulbIcon.DOScale(1f, 0.2f));
        sequence.Append(bulbIcon.DOScale(1.2f, 0.2f));
        sequence.Append(bulbIcon.DOScale(1f, 0.2f));
    }
}
