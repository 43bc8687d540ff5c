/*
 * Turns the loading screen off as soon as a scene with this component wakes.
 */
using UnityEngine;

public class SceneActivator : MonoBehaviour
{
    private void Awake() {
        DependencyManager.sceneLoader.SetLoadingScreenActivity(false);
    }
}
