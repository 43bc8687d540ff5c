/*
 * Spawns effect prefabs by type at a world position and keeps each spawned instance so
 * ClearUsedEffects can destroy them all at once.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Effect
{
    public EffectType type;
    public GameObject effectPrefab;
}

public class EffectManager : MonoBehaviour
{
    public List<Effect> effects;
    private List<GameObject> usedEffects = new List<GameObject>();

    public void ActivateEffect(EffectType effect, Vector3 position)
    {
        GameObject effectPrefab = null;

        foreach (var currentEffect in effects)
        {
            // Only the first entry with a matching type is used; an unmatched type spawns nothing.
            if (currentEffect.type == effect)
            {
                effectPrefab = Instantiate(currentEffect.effectPrefab);
                usedEffects.Add(effectPrefab);
                break;
            }
        }

        if (effectPrefab != null)
            effectPrefab.transform.position = position;
    }

    public void ClearUsedEffects()
    {
        if (usedEffects.Count == 0)
        {
            return;
        }

        for (int i = 0; i < usedEffects.Count; i++)
        {
            Destroy(usedEffects[i]);
        }

        // Emptying the list drops references to destroyed objects, so later spawns start fresh.
        usedEffects.Clear();
    }
}
