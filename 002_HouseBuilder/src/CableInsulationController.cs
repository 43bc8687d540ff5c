/*
 * Tracks a set of insulation pieces. Start hands each remover this controller, and each removal
 * raises onInsulationRemoved. That event checks every piece and hides this object once all of them
 * are gone.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class CableInsulationController : MonoBehaviour
{
    [SerializeField] List<CableInsulationRemover> cableInsulations;
    public UnityEvent onInsulationRemoved;

    private void Start()
    {
        InitializeCableInsulations();
        onInsulationRemoved.AddListener(CheckInsulationState);
    }
    private void OnDestroy()
    {
        onInsulationRemoved.RemoveListener(CheckInsulationState);
    }

    void InitializeCableInsulations()
    {
        foreach (var cableInsulation in cableInsulations)
        {
            cableInsulation.Initialize(this);
        }
    }

    /// <summary>
    /// Returns at the first piece that is still active in the hierarchy.
    /// </summary>
    private void CheckInsulationState()
    {
        foreach (var cableInsulation in cableInsulations)
        {
            if (!cableInsulation.InsulationRemoved)
                return;
        }
        gameObject.SetActive(false);
        Debug.Log("Izolacje zdjęte poprawnie!");
    }
}
