/*
 * Mouse wheel steps the global time scale by 0.1, upward while it is below 1 and downward while it
 * is above 0.15. The physics step is scaled along with it, and the rounded value is printed to an
 * optional TextMeshPro label on the same object. Quitting restores a scale of 1 and a 0.02 fixed
 * step.
 */
using System;
using TMPro;
using UnityEngine;

public class AdjustTimeScale : MonoBehaviour
{
    private TextMeshProUGUI textMesh;
    
    private void Start()
    {
        textMesh = this.GetComponent<TextMeshProUGUI>();
    }

    private void Update()
    {
        if (Input.GetAxis("Mouse ScrollWheel") > 0f)
        {
            if (Time.timeScale < 1f)
                Time.timeScale += 0.1f;
            // The fixed step follows the scale, so 0.5 gives 0.01 and physics still runs about 50
            // times per real second.
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
            if (textMesh != null)
            {
                textMesh.text = "Time Scale : " + Math.Round(Time.timeScale, 2);
            }
        }
        else if (Input.GetAxis("Mouse ScrollWheel") < 0f)
        {
            // Repeated 0.1 steps leave the shown 0.2 a little under 0.2; it still steps down to about 0.1.
            if (Time.timeScale > 0.15f)
            {
                Time.timeScale -= 0.1f;
            }

            Time.fixedDeltaTime = 0.02f * Time.timeScale;
            if (textMesh != null)
            {
                textMesh.text = "Time Scale : " + Math.Round(Time.timeScale, 2);
            }
        }
    }

    private void OnApplicationQuit()
    {
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.02f;
    }
}
