/*
 * Makes an object flicker between its starting layer and a named extra layer by switching every
 * switchInterval seconds in Update. SetAdditionalLayer and SetDefaultLayer can also be called
 * directly, and they decide which layer comes next.
 */
using UnityEngine;

public class LayerChanger : MonoBehaviour
{
    [SerializeField] private string additionalLayerName = "";
    [SerializeField] private float switchInterval = 0.25f;

    private int defaultLayer;
    private int additionalLayer;
    private float timeSinceLastSwitch;
    private bool isUsingAdditionalLayer;

    void Start()
    {
        defaultLayer = gameObject.layer;

        additionalLayer = LayerMask.NameToLayer(additionalLayerName);

        timeSinceLastSwitch = 0f;
    }

    void Update()
    {
        timeSinceLastSwitch += Time.deltaTime;

        if (timeSinceLastSwitch >= switchInterval)
        {
            if (isUsingAdditionalLayer)
            {
                SetDefaultLayer();
            }
            else
            {
                SetAdditionalLayer();
            }

            // Resetting to zero rather than subtracting drops leftover time, so each layer lasts
            // at least one interval, for example 0.25 s.
            timeSinceLastSwitch = 0f;
        }
    }

    public void SetAdditionalLayer()
    {
        gameObject.layer = additionalLayer;
        isUsingAdditionalLayer = true;
    }

    public void SetDefaultLayer()
    {
        gameObject.layer = defaultLayer;
        isUsingAdditionalLayer = false;
    }
}
