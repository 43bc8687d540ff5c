/*
 * Shows a full-screen tutorial page by page in a canvas overlay, with one dot per page and a
 * pulsing bulb icon. PrepareFullScreenTutorial takes the page count from the given asset, but each
 * page is read from TutorialManager.currentTutorial, so that must already hold the same
 * full-screen tutorial. Paging comes from UI calls or from the two input actions bound in Awake.
 * Stepping past the last page closes the view. Closing runs the tutorial's finishAction and turns
 * the cursor off.
 */
using EssentialAssets.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.InputSystem;
using UnityEngine.Video;

public class FullScreenTutorialView : CanvasOverlay
{
    public TMP_Text contentText;
    public Image pageImage;
    public GameObject videoFrame;
    public VideoPlayer pageVideo;

    [Space][SerializeField] private Transform bulbIcon;

    /// <summary>
    /// Page count of the open tutorial; currentPage stays within 0 to pageNumber-1 while a page is
    /// shown.
    /// </summary>
    private int pageNumber;
    private int currentPage;

    [Space][SerializeField] protected InputActionReference nextPageActionReference;
    [SerializeField] protected InputActionReference hideTutorialActionReference;

    private FullScreenTutorialPage currentTutorialPage;

    [Space][SerializeField] private Image dotPrefab;
    [SerializeField] private Transform dotsParent;
    private Image[] dots;
    
    /// <summary>
    /// The input subscriptions last for the object's whole life, including while it is inactive,
    /// and OnDestroy removes them.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        if (nextPageActionReference)
        {
            nextPageActionReference.action.performed += LoadNextPage;
        }
        if (hideTutorialActionReference)
        {
            hideTutorialActionReference.action.performed += CloseTutorial;
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        if (nextPageActionReference)
        {
            nextPageActionReference.action.performed -= LoadNextPage;
        }
        if (hideTutorialActionReference)
        {
            hideTutorialActionReference.action.performed -= CloseTutorial;
        }
    }
    
    /// <summary>
    /// While the overlay is active, the cursor is turned on every frame, so a call elsewhere that
    /// hides it does not last while a page is up.
    /// </summary>
    private void Update()
    {
        if (IsActive)
        {
            Crosshair.Instance.SetCursorActivity(true);
        }
    }

    public void PrepareFullScreenTutorial(FullScreenTutorial tutorial)
    {
        // This marks the tutorial the manager holds as seen, not the argument, so the two are
        // expected to be the same asset.
        TutorialManager.currentTutorial.alreadySeen = true;
        pageNumber = tutorial.fullScreenPages.Count;
        // Dots must exist before SetCurrentPage, which colors them. At least one page is required,
        // since page 0 is loaded right away.
        CreateDots();
        SetCurrentPage(0);
        gameObject.SetActive(true);
        Crosshair.Instance.SetCursorActivity(true);
        DependencyManager.audioManager.PlaySound(Sound.ShowTutorialWindow);
        AnimateBulbIcon();
        Open();
    }

    public void LoadPreviousPage()
    {
        // Steps back but stops at the first page instead of wrapping.
        currentPage--;
        if (currentPage < 0)
        {
            currentPage = 0;
        }

        SetCurrentPage(currentPage);
    }

    public void LoadNextPage()
    {
        currentPage++;
        // Past the last page the index resets and the view closes. With 3 pages, a step from index
        // 2 gives 3, which is not below 3, so the view closes.
        if (currentPage >= pageNumber)
        {
            currentPage = 0;
            CloseTutorial();
            return;
        }

        SetCurrentPage(currentPage);
    }

    public void CloseTutorial()
    {
        // With no current tutorial there is nothing to finish, so the call does nothing.
        if (TutorialManager.currentTutorial == null)
        {
            return;
        }

        Close();
        gameObject.SetActive(false);
        if (TutorialManager.currentTutorial.finishAction != null)
        {
            TutorialManager.currentTutorial.finishAction();
        }

        // The cursor is turned off after finishAction has run.
        Crosshair.Instance.SetCursorActivity(false);
        // The manager's reference is cleared only once the gameplay tutorial is passed; before
        // that it stays set after closing.
        if (TutorialManager.gameplayTutorialPassed)
        {
            TutorialManager.currentTutorial = null;
        }
    }

    /// <summary>
    /// Input-action version of LoadNextPage, with the same wrap-and-close rule.
    /// </summary>
    private void LoadNextPage(InputAction.CallbackContext context)
    {
        currentPage++;
        if (currentPage >= pageNumber)
        {
            currentPage = 0;
            CloseTutorial();
            return;
        }

        SetCurrentPage(currentPage);
    }

    /// <summary>
    /// Same as CloseTutorial(): finishAction runs after the view is hidden, so the same press does
    /// not close the tutorial that it opens.
    /// </summary>
    public void CloseTutorial(InputAction.CallbackContext context)
    {
        if (TutorialManager.currentTutorial == null)
        {
            return;
        }

        gameObject.SetActive(false);
        Close();
        if (TutorialManager.currentTutorial.finishAction != null)
        {
            TutorialManager.currentTutorial.finishAction();
        }

        Crosshair.Instance.SetCursorActivity(false);
        if (TutorialManager.gameplayTutorialPassed)
        {
            TutorialManager.currentTutorial = null;
        }
    }

    private void CreateDots()
    {
        // Old dots are destroyed, and Unity removes them at the end of the frame. The dots array
        // holds only the new ones.
        foreach (Transform child in dotsParent)
        {
            Destroy(child.gameObject);
        }

        dots = new Image[pageNumber];
        for (int i = 0; i < pageNumber; i++)
        {
            dots[i] = Instantiate(dotPrefab, dotsParent);
        }
    }

    private void HighlightCurrentDot()
    {
        // The dot at currentPage is white and every other dot is gray.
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

    private void SetCurrentPage(int value)
    {
        currentPage = value;
        // Pages come from the manager's current tutorial, cast to the full-screen type.
        FullScreenTutorial tutorial = TutorialManager.currentTutorial as FullScreenTutorial;
        currentTutorialPage = tutorial.fullScreenPages[currentPage];
        contentText.text = DependencyManager.translationManager.GetTranslationForKey(currentTutorialPage.contentTranslationKey);
        // A page without an image hides the image object instead of showing the previous page's
        // sprite.
        if (currentTutorialPage.pageImage != null)
        {
            pageImage.gameObject.SetActive(true);
            pageImage.sprite = currentTutorialPage.pageImage;
        }
        else
        {
            pageImage.gameObject.SetActive(false);
        }

        // A page may show an image and a video together. The clip starts playing as soon as its
        // page is set.
        if (currentTutorialPage.pageVideo != null)
        {
            videoFrame.gameObject.SetActive(true);
            pageVideo.clip = currentTutorialPage.pageVideo;
            pageVideo.Play();
        }
        else
        {
            videoFrame.gameObject.SetActive(false);
        }
        
        HighlightCurrentDot();
    }
    
    private void AnimateBulbIcon()
    {
        // Three pulses to 1.2 scale and back, each step taking 0.2 s, for 1.2 s in all.
        Sequence sequence = DOTween.Sequence();
        sequence.Append(bulbIcon.DOScale(1.2f, 0.2f));
        sequence.Append(bulbIcon.DOScale(1f, 0.2f));
        sequence.Append(bulbIcon.DOScale(1.2f, 0.2f));
        sequence.Append(bulbIcon.DOScale(1f, 0.2f));
        sequence.Append(bulbIcon.DOScale(1.2f, 0.2f));
        sequence.Append(bulbIcon.DOScale(1f, 0.2f));
    }
}
