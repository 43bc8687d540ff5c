/*
 * Loads scenes asynchronously behind a loading screen. Each public LoadScene resets the shop
 * delivery and starts a coroutine. The coroutine begins the load, shows the screen with a random
 * translated trivia entry and a spinning icon, and starts music chosen from currentScene. It then
 * waits until the load is done, optionally pads the wait to five seconds, and hides the screen.
 * Only the Scene overload updates currentScene; the int and string overloads keep the previous
 * value, and that value decides the music.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class SceneLoader : MonoBehaviour
{
    [SerializeField] private GameObject loadingScreen;
    [SerializeField] private Transform loadingSpinner;
    [Space]
    [SerializeField] private TMP_Text triviaTitleText;
    [SerializeField] private TMP_Text triviaDescriptionText;
    [Space]
    [SerializeField] private TriviaList triviaList;

    /// <summary>
    /// Shared with RotateSpinner: clearing it ends that coroutine's loop on its next frame.
    /// </summary>
    private bool isSpinning; 

    /// <summary>
    /// Written only by the Scene overload and read by InvokeSceneChangingActions to pick the music.
    /// </summary>
    public static Scene currentScene;

    public void LoadScene(string name, bool waitExtraTime = false)
    {
        DependencyManager.shopManager.ResetDelivery();
        StartCoroutine(LoadSceneAsync(name, waitExtraTime));
    }

    public void LoadScene(int index, bool waitExtraTime = false)
    {
        DependencyManager.shopManager.ResetDelivery();
        StartCoroutine(LoadSceneAsync(index, waitExtraTime));
    }

    public void LoadScene(Scene scene, bool waitExtraTime = false)
    {
        currentScene = scene;
        // The enum's integer value is used directly as the build index.
        LoadScene((int)scene, waitExtraTime);
    }

    private IEnumerator LoadSceneAsync(int index, bool waitExtraTime)
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(index);

        SetLoadingScreenActivity(true);
        InvokeSceneChangingActions();

        float startTime = Time.time;

        while (!operation.isDone)
        {
            yield return null;
        }

        float elapsedTime = Time.time - startTime;
        // Example: with waitExtraTime set and a load that took 1.5 s, it waits another 3.5 s so
        // the screen stays up about five seconds; a load longer than five seconds gets no extra
        // wait.
        if (waitExtraTime && elapsedTime < 5f)
        {
            yield return new WaitForSeconds(5f - elapsedTime);
        }

        SetLoadingScreenActivity(false);
    }

    private IEnumerator LoadSceneAsync(string name, bool waitExtraTime)
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(name);

        SetLoadingScreenActivity(true);
        InvokeSceneChangingActions();

        float startTime = Time.time;

        while (!operation.isDone)
        {
            yield return null;
        }

        float elapsedTime = Time.time - startTime;
        if (waitExtraTime && elapsedTime < 5f)
        {
            yield return new WaitForSeconds(5f - elapsedTime);
        }

        SetLoadingScreenActivity(false);
    }


    public void SetLoadingScreenActivity(bool state)
    {
        loadingScreen.SetActive(state);

        if (state)
        {
            ShowRandomTrivia();
            StartLoadingSpinner();
        }
        else
        {
            StopLoadingSpinner();
        }
    }

    private void ShowRandomTrivia()
    {
        // With no list assigned or an empty array, the trivia texts keep whatever they last
        // showed.
        if (triviaList != null && triviaList.trivias.Length > 0)
        {
            // The integer overload excludes the upper bound, so the index runs from 0 to Length -
            // 1.
            int randomIndex = Random.Range(0, triviaList.trivias.Length);

            TriviaList.Trivia trivia = triviaList.trivias[randomIndex];

            triviaTitleText.text = DependencyManager.translationManager.GetTranslationForKey(trivia.title);
            triviaDescriptionText.text = DependencyManager.translationManager.GetTranslationForKey(trivia.description);
        }
    }

    private void StartLoadingSpinner()
    {
        isSpinning = true;
        StartCoroutine(RotateSpinner());
    }

    private void StopLoadingSpinner()
    {
        isSpinning = false;
    }

    private IEnumerator RotateSpinner()
    {
        while (isSpinning)
        {
            // A negative angle about the z axis turns the spinner clockwise at 45 degrees per
            // second, independent of frame rate.
            loadingSpinner.Rotate(Vector3.forward, -45 * Time.deltaTime);
            yield return null;
        }
    }

    private void InvokeSceneChangingActions()
    {
        // In the Scene overload path currentScene is already set to the destination, so the music
        // matches the scene being loaded.
        if (currentScene == Scene.MainMenu)
        {
            DependencyManager.audioManager.PlayMenuMusic();
        }
        else
        {
            DependencyManager.audioManager.PlayGameplayMusic();
        }
    }
}
