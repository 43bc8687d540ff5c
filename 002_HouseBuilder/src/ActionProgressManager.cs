/*
 * Clamps progress to the 0 to 1 range and writes it to the image's fill amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActionProgressManager : MonoBehaviour
{
    [SerializeField] private Image progressCircle;

    public void SetProgress(float progress)
    {
        progress = Mathf.Clamp01(progress);

        progressCircle.fillAmount = progress;
    }
}
