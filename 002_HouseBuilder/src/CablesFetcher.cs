/*
 * Feeds newly created cable solvers to the ObiFixedUpdater on the same GameObject. In Start it
 * subscribes to the NewCableCreated event of the wire and solar cable controller singletons, each
 * only if it exists, and every solver raised is appended to the updater's solver list. OnDestroy
 * unsubscribes from the same two events, so the controllers stop calling into a destroyed
 * component.
 */
using UnityEngine;
using Obi;

/// <summary>
/// This class is used so that when a new cable is created, it is added to the pool of solvers that the updater holds.
/// </summary>
public class CablesFetcher : MonoBehaviour
{
    private ObiFixedUpdater updater;

    void Start()
    {
        // Fetched before subscribing, because AddNewCableToUpdater reads it on every raised event.
        updater = GetComponent<ObiFixedUpdater>();

        if (Singleton<CablesController<WireMasterCable, WireConnectibleCable, WireConnector>>.Instance != null)
        {
            Singleton<CablesController<WireMasterCable, WireConnectibleCable, WireConnector>>.Instance.NewCableCreated += AddNewCableToUpdater;
        }

        if (Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance != null)
        {
            Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.NewCableCreated += AddNewCableToUpdater;
        }
    }

    private void OnDestroy()
    {
        if (Singleton<CablesController<WireMasterCable, WireConnectibleCable, WireConnector>>.Instance != null)
        {
            Singleton<CablesController<WireMasterCable, WireConnectibleCable, WireConnector>>.Instance.NewCableCreated -= AddNewCableToUpdater;
        }

        if (Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance != null)
        {
            Singleton<CablesController<SolarMasterCable, SolarConnectibleCable, SolarConnector>>.Instance.NewCableCreated -= AddNewCableToUpdater;
        }
    }

    /// <summary>
    /// Logs the solver's name, then appends it so the updater steps it along with the solvers it
    /// already held.
    /// </summary>
    private void AddNewCableToUpdater(ObiSolver newCable)
    {
        Debug.Log($"New solver {newCable.name} added!");
        updater.solvers.Add(newCable);
    }
}
