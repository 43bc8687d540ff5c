/*
 * Collects every RenderObjects feature of the assigned URP renderer at Start. It switches them all
 * on while the detector is used and off on Release, and each use counts toward the cable-finding
 * quest objective.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.Rendering.Universal;

public class CableDetectorItem : UtilityItem
{
    public UniversalRendererData rendererData;
    private List<RenderObjects> renderObjectsFeatures = new List<RenderObjects>();
    
    /// <summary>
    /// Start must run before Use or Release. Until then the list is empty and both methods only log
    /// an error.
    /// </summary>
    private void Start()
    {
        foreach (var feature in rendererData.rendererFeatures)
        {
            if (feature is RenderObjects renderObjectsFeature)
            {
                renderObjectsFeatures.Add(renderObjectsFeature);
            }
        }
    }

    public override void Use(IToolAction action, RaycastHit hit)
    {
        if (renderObjectsFeatures.Count > 0)
        {
            foreach (var renderObjectsFeature in renderObjectsFeatures)
            {
                renderObjectsFeature.SetActive(true);
            }

            // This is incremented on every Use call, not once per activation.
            DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.FindCablesWithDetector);
            
            DependencyManager.audioManager.PlayItemSound(itemSound);
        }
        else
        {
            Debug.LogError("Nie znaleziono żadnych Render Objects w Renderer Features");
        }
    }

    public override void Release()
    {
        base.Release();
        
        if (renderObjectsFeatures.Count > 0)
        {
            foreach (var renderObjectsFeature in renderObjectsFeatures)
            {
                // Every collected feature is turned off, including any that was already active
                // before the detector was used.
                renderObjectsFeature.SetActive(false);
            }
        }
        else
        {
            Debug.LogError("Nie znaleziono żadnych Render Objects w Renderer Features");
        }
    }
}
