/*
 * Makes its Button load the scene named in sceneName when clicked, using the string overload,
 * which leaves the loader's currentScene unchanged.
 */
using UnityEngine.UI;

using UnityEngine;

[RequireComponent(typeof(Button))]
public class SceneLoadingButton : MonoBehaviour
{
    public string sceneName;

    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(LoadScene);
    }

    private void OnDestroy()
    {
        GetComponent<Button>().onClick.RemoveListener(LoadScene);
    }


    private void LoadScene()
    {
        DependencyManager.sceneLoader.LoadScene(sceneName);
    }
}
