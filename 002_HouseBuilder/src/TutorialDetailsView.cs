/*
 * Shows one tutorial page at a time, with its icon, translated text, an optional image and an
 * optional video that starts playing. The user can step through pages and, past either end, on to
 * the neighbouring tutorials in the shared list, wrapping at the list's ends. Every redraw goes
 * through SetViewData, which reads the page at currentPage. SetUpTutorial resets that page to 0
 * and refreshes pageNumber whenever the view changes tutorial. Only full-screen tutorials get
 * their content drawn; any other tutorial only makes the view visible.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class TutorialDetailsView : MonoBehaviour
{
    public Image        tutorialIcon;
    public Sprite       defaultTutorialIcon;
    [Space]
    public TMP_Text     description;
    [Space]
    public Image        pageImage;
    
    [Space]
    public GameObject   videoFrame;
    public VideoPlayer  pageVideo;

    [Space] 
    public TutorialList tutorialList;

    private Tutorial currentTutorial;
    /// <summary>
    /// Position in tutorialList.elements used for wrapping. It comes from the caller, so a -1 from
    /// GetTutorialIndex makes NextTutorial move to index 0 and PreviousTutorial move to the last
    /// index.
    /// </summary>
    private int currentTutorialIndex;
    /// <summary>
    /// Holds the page count of the current tutorial; NextTutorial uses it to find the last page.
    /// </summary>
    private int pageNumber;
    private int currentPage;

    private void OnDisable()
    {
        // The page counter returns to the first page each time the view is hidden, so it opens
        // on the first page (OnEnable would come after SetViewData has drawn the old page).
        currentPage = 0;
    }

    public void SetViewData(Tutorial tutorial, int tutorialIndex)
    {
        currentTutorial = tutorial;
        currentTutorialIndex = tutorialIndex;
        if (tutorial is FullScreenTutorial fullScreenTutorial)
        {
            pageNumber = fullScreenTutorial.fullScreenPages.Count;
            tutorialIcon.sprite = tutorial.tutorialIcon == null ? defaultTutorialIcon : tutorial.tutorialIcon;
            // currentPage must be below the page count, so a full-screen tutorial needs at least
            // one page.
            description.text = DependencyManager.translationManager.GetTranslationForKey(fullScreenTutorial.fullScreenPages[currentPage].contentTranslationKey);
            if (fullScreenTutorial.fullScreenPages[currentPage].pageImage == null)
            {
                pageImage.gameObject.SetActive(false);
            }
            else
            {
                pageImage.gameObject.SetActive(true);
                pageImage.sprite = fullScreenTutorial.fullScreenPages[currentPage].pageImage;
            }
            if (fullScreenTutorial.fullScreenPages[currentPage].pageVideo == null)
            {
                videoFrame.SetActive(false);
            }
            else
            {
                videoFrame.SetActive(true);
                pageVideo.clip = fullScreenTutorial.fullScreenPages[currentPage].pageVideo;
                pageVideo.Play();
            }
        }
        Show();
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void PreviousTutorial()
    {
        // Going back past page 0 opens the previous tutorial on its first page, not its last: in a
        // list of 3, index 0 page 0 goes to index 2 page 0.
        if (currentPage > 0)
        {
            currentPage -= 1;
        }
        else
        {
            currentTutorialIndex -= 1;
            if (currentTutorialIndex < 0)
            {
                currentTutorialIndex = tutorialList.elements.Count - 1;
            }
            currentTutorial = tutorialList.elements[currentTutorialIndex];
            SetUpTutorial(currentTutorial);
        }
        // After a tutorial switch, SetUpTutorial has already drawn the page, so this draws the
        // same page a second time.
        UpdatePage();
    }
    
    public void NextTutorial()
    {
        // With 3 pages, pages 0 and 1 advance; page 2 moves on to the next tutorial, wrapping from
        // the last index to 0.
        if (currentPage < (pageNumber - 1))
        {
            currentPage += 1;
        }
        else
        {
            currentTutorialIndex += 1;
            if (currentTutorialIndex >= tutorialList.elements.Count)
            {
                currentTutorialIndex = 0;
            }
            currentTutorial = tutorialList.elements[currentTutorialIndex];
            SetUpTutorial(currentTutorial);
        }
        UpdatePage();
    }

    private void SetUpTutorial(Tutorial tutorial)
    {
        currentPage = 0;
        if (tutorial is TipTutorial tipTutorial)
        {
            // Tip tutorials get their page count only here, because SetViewData recounts pages
            // only for full-screen tutorials.
            pageNumber = tipTutorial.tutorialPages.Count;
        }
        else
        {
            if (tutorial is FullScreenTutorial fullScreenTutorial)
            {
                pageNumber = fullScreenTutorial.fullScreenPages.Count;
            }
        }
        SetViewData(tutorial, currentTutorialIndex);
    }

    private void UpdatePage()
    {
        SetViewData(currentTutorial, currentTutorialIndex);
    }

    public int GetTutorialIndex(Tutorial tutorial)
    {
        // IndexOf gives -1 when the tutorial is not in the list.
        return tutorialList.elements.IndexOf(tutorial);
    }
}
