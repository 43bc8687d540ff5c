using System.Collections.Generic;
using Obi;
using UnityEngine;

/// <summary>
/// Manages the creation, attachment, and deletion of underground cables.
/// Handles the lifecycle of cable segments, including master cables and
/// connector cleanup.
/// </summary>
public class UndergroundCablesController : Singleton<UndergroundCablesController>
{
    [SerializeField] private float depth = 0.01f;
    [SerializeField] private ObiSolver masterPrefab;
    [SerializeField] private ObiSolver cablePrefab;
    [SerializeField] private Color defaultCableColor = Color.black;
    [SerializeField] private GameObject cableColliderPrefab;
    [SerializeField] private float colliderSpacing = 0.5f;

    private readonly List<WireMasterCable> _cables = new List<WireMasterCable>();
    private readonly List<GameObject> _currentColliders = new List<GameObject>();
    private WireMasterCable _currentCable;
    private WireConnectibleCable _currentCablePart;
    private WireConnector _currentConnector;
    private Color _currentCableColor;

    /// <summary>
    /// Creates the master cable and attaches it to the specified origin SPOT.
    /// </summary>
    /// <param name="originSpot">The SPOT from which the cable originates</param>
    public void CreateMasterCable(UndergroundCableStartSpot originSpot)
    {
        // Only one cable can be under construction at a time; a second call while one is active is
        // ignored.
        if (_currentCable != null) return;
        
        // The spot is marked taken before the cable exists; EndCable clears it again when the last
        // segment of this master is removed.
        originSpot.takenByAnotherConnector = true;
        CreateNewCable(originSpot.gameObject.transform, masterPrefab);
        _currentCable.startingSpot = originSpot;
    }

    /// <summary>
    /// Adds a cable part to the cable hole retracting the needed length from it.
    /// </summary>
    /// <param name="point">The RaycastHit from which to retrieve the point for the new cable</param>
    /// <param name="connector">The out reference for the constructed WireConnector</param>
    public bool AddPointToLastCable(RaycastHit point, out WireConnector connector)
    {
        connector = null;
        if (!_currentCablePart) return false;
        // Every placed point must lie underground inside a dug hole; otherwise nothing is consumed
        // and no connector is placed.
        if (!DiggingController.Instance.IsCablePointUnderGroundAndInDugHole(point.point))
        {
            if (TutorialManager.gameplayTutorialPassed)
            {
                TutorialManager.Instance.ShowTutorial("CableUnderGroundTutorial");
            }
            return false;
        }

        // The straight run from the segment's start to the hit point is sampled too, so a path
        // that leaves the trench part way is rejected. On failure that helper has already ended
        // the cable.
        if (!AddCollidersAlongCable(_currentCablePart.initialAttachment.target.position, point.point)) return false;
        
        connector = _currentCablePart.connectorObject;
        connector.transform.position = point.point;
        connector.ActivateConnector(true);
        // Cable length is charged only after both checks pass, so a rejected point costs nothing.
        DecreaseCable(point);

        // The next segment starts at the connector just placed, so consecutive segments share
        // endpoints. It is started even when the cable was used up, so that ending the cable drops
        // it rather than the segment just laid.
        CreateNewCable(connector.transform, point.point, cablePrefab);
        
        return true;
    }

    /// <summary>
    /// Reconstructs the cable that has been previously interacted with.
    /// </summary>
    /// <param name="point">The RaycastHit from which to retrieve the point of the cable to continue</param>
    public void ContinueCable(RaycastHit point)
    {
        // Resuming is refused while another cable is active, so the current master cable is never
        // overwritten.
        if (_currentCable != null) return;

        // The ray is expected to hit a connector collider; any other collider gives a null
        // connector here.
        WireConnector connector = point.collider.GetComponent<WireConnector>();
        // The connector is deactivated so the resumed segment can extend from it.
        connector.ActivateConnector(false);
        _currentCable = (WireMasterCable) connector.masterCable;
        CreateNewCable(connector.transform, cablePrefab);
    }

    /// <summary>
    /// Creates a new cable and assigns it to the necessary variables.
    /// </summary>
    /// <param name="startPoint">A Transform to make the cable start out from</param>
    /// <param name="cableVariant">The prefab to construct the cable under renamed properly for less confusion in coding</param>
    private void CreateNewCable(Transform startPoint, ObiSolver cableVariant)
    {
        ObiSolver solver = Instantiate(cableVariant, startPoint);
        // At this point _currentCablePart still refers to the previous segment, or is null, so the
        // colour is applied to that segment rather than the new one.
        SetCableColor(defaultCableColor);
        // Only the master prefab opens a new master cable; plain segments need _currentCable to be
        // set already, or the Add below throws.
        if (cableVariant == masterPrefab)
        {
            _currentCable = solver.GetComponentInChildren<WireMasterCable>();
            _cables.Add(_currentCable);
        }
        _currentCablePart = solver.GetComponentInChildren<WireConnectibleCable>();
        _currentCable.cableSegments.Add(_currentCablePart.mainCableSolver);
        // Anchoring the segment to startPoint makes its start follow that transform, and
        // DecreaseCable measures length from this anchor.
        _currentCablePart.initialAttachment.target = startPoint;
    }

    private void CreateNewCable(Transform startPoint, Vector3 raycastPoint, ObiSolver cableVariant)
    {
        Vector3 raycastHitProjected = raycastPoint;
        // The anchor transform is moved onto the hit point before the solver is parented to it.
        startPoint.position = raycastHitProjected;
        
        ObiSolver solver = Instantiate(cableVariant, startPoint);
        SetCableColor(defaultCableColor);
        if (cableVariant == masterPrefab)
        {
            _currentCable = solver.GetComponentInChildren<WireMasterCable>();
            _cables.Add(_currentCable);
        }
        _currentCablePart = solver.GetComponentInChildren<WireConnectibleCable>();
        _currentCable.cableSegments.Add(_currentCablePart.mainCableSolver);
        _currentCablePart.initialAttachment.target = startPoint;
    }

    public void EndCable()
    {
        // Safe to call with nothing active, for example after a placement check has already ended
        // the cable.
        if (_currentCable == null || _currentCablePart == null) return;

        // Only the unfinished trailing segment is dropped; segments already laid stay on the
        // master cable.
        _currentCable.cableSegments.Remove(_currentCablePart.mainCableSolver);
        Destroy(_currentCablePart.gameObject);
        // A master with no segments left is discarded and its starting spot is released for
        // another cable.
        if (_currentCable.cableSegments.Count == 0)
        {
            _cables.Remove(_currentCable);
            _currentCable.startingSpot.takenByAnotherConnector = false;
            Destroy(_currentCable.gameObject);
        }

        _currentCable = null;
        _currentCablePart = null;
    }

    /// <summary>
    /// Decreases the cable length.
    /// </summary>
    /// <param name="point">Required to calculate the distance</param>
    private void DecreaseCable(RaycastHit point)
    {
        DependencyManager.audioManager.PlaySound(Sound.CableLaying);
        // During the tutorial, laying cable uses no inventory and adds nothing to the stats.
        if (!TutorialManager.gameplayTutorialPassed) return;
        // Example: anchor at (0,0,0) and hit at (3,0,4) take 5 units of cable.
        float distance = Vector3.Distance(_currentCablePart.initialAttachment.target.position, point.point);
        // Using up the held cable cancels its usage, which ends the cable: the segment just laid is
        // kept out of that, and the caller ends the cable once it is done with it.
        var laidSegment = _currentCablePart;
        _currentCablePart = null;
        InventoryController.Instance.SubtractItemUsingValue(distance);
        _currentCablePart = laidSegment;
        DependencyManager.statsManager.AddCableLength(distance);
    }

    /// <summary>
    /// Moves the current cable's connector to a specified world point.
    /// </summary>
    /// <param name="point">The world position to move the connector to.</param>
    public void FollowRaycast(Vector3 point)
    {
        // Vector3.zero is treated as "no hit" and leaves the connector where it is.
        if (!_currentCablePart || point == Vector3.zero) return;
        _currentCablePart.connectorObject.transform.position = point;
    }

    public void SetCableColor(Color color)
    {
        // _currentCableColor is never assigned in this class, so the check only skips a colour
        // equal to its default value.
        if(!_currentCablePart || _currentCableColor == color) return;
        // A new material instance is made so recolouring one cable leaves the shared prefab
        // material untouched.
        Material custommat = new Material(_currentCablePart.cableRenderer.material);
        _currentCablePart.cableRenderer.material = custommat;
        _currentCablePart.connectorObject.connectorRenderer.material = custommat;
        custommat.color = color;
    }

    private bool AddCollidersAlongCable(Vector3 start, Vector3 end)
    {
        Vector3 direction = (end - start).normalized;
        // Example: a 2.3 unit run with spacing 0.5 gives 4 probes at 0.5, 1.0, 1.5 and 2.0 units;
        // a run shorter than the spacing gives no probes and always passes.
        int numColliders = Mathf.FloorToInt(Vector3.Distance(start, end) / colliderSpacing);
        Debug.Log($"Colliderów: {numColliders}");
        for (int i = 0; i < numColliders; ++i)
        {
            Vector3 position = start + direction * (colliderSpacing * (i + 1));
            GameObject newCollider = Instantiate(cableColliderPrefab, position, Quaternion.identity);
            // Probes are parented to the master cable, so destroying the master also removes any
            // that are left.
            newCollider.transform.parent = _currentCable.transform;
            _currentColliders.Add(newCollider);

            if (DiggingController.Instance.IsCablePointUnderGroundAndInDugHole(newCollider.transform.position))
                continue;

            if (TutorialManager.gameplayTutorialPassed)
            {
                TutorialManager.Instance.ShowTutorial("CableUnderGroundTutorial");
            }
            Debug.LogWarning("Cable not properly positioned. Removing last cable part.");
            // Probes exist only for this check and are removed on both the failure and the success
            // path.
            RemoveAllColliders();
            EndCable();
            return false;
        }
        
        RemoveAllColliders();
        return true;
    }
    
    private void RemoveAllColliders()
    {
        foreach (GameObject col in _currentColliders)
        {
            if (col != null)
            {
                Destroy(col);
            }
        }
        _currentColliders.Clear();
    }
}
