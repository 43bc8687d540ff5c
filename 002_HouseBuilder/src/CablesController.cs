using System;
using System.Collections.Generic;
using Obi;
using UnityEngine;

/// <summary>
/// Abstract controller maintains one generic cable. All connectable cables are extended from MasterCable.
/// </summary>
public abstract class CablesController<TMasterCable, TConnectibleCable, TConnector> : Singleton<CablesController<TMasterCable, TConnectibleCable, TConnector>>
    where TMasterCable : MasterCable
    where TConnectibleCable : ConnectibleCable<TConnector>
    where TConnector : Connector
{
    [SerializeField] protected float depth = 0.01f;

    public ObiSolver masterPrefab, cablePrefab;
    public Color defaultCableColor = Color.white;

    [SerializeField] protected float colliderSpacing = .5f;
    [SerializeField] protected GameObject cableColliderPrefab;

    public event Action<ObiSolver> NewCableCreated;
    protected readonly List<TMasterCable> _cables = new();
    protected readonly List<GameObject> _currentColliders = new();

    protected Color _currentCableColor;

    public TMasterCable currentMasterCable { get; protected set; }
    public TConnectibleCable currentCableSegment { get; protected set; }

    public abstract void CreateMasterCable(GameObject originObject);

    /// <summary>
    /// Base method for attaching next cable point to master cable.
    /// </summary>
    public virtual void AddPointToLastCable(RaycastHit hit, Transform cableStartPosition, out TConnector connector)
    {
        // Callers get a null connector whenever no point was added, so they must check it before
        // use.
        connector = default;
        if (currentCableSegment == null) return;

        // The colliders span from where the segment is anchored to the hit point, so they must be
        // placed before the connector is moved.
        if (
            AddCollidersAlongCable(currentCableSegment.initialAttachment.target.position, hit.point)
            == false
        ) return;
        connector = currentCableSegment.connectorObject;


        connector.transform.position = cableStartPosition.position;
        connector.ActivateConnector(true);

        // Length is charged as the straight distance from the segment anchor to the hit point,
        // e.g. an anchor at (0,0,0) and a hit at (3,0,4) take 5 units from inventory.
        DecreaseCable(hit);
        // When the subtraction used up the held cable item, no new segment is started and the
        // placed connector ends the run.
        if (Singleton<InventoryController>.Instance.SpawnedItem == null) return;

        // The next segment starts at the connector just placed, moved onto the hit point.
        CreateNewCableAtPoint(connector.transform, hit.point, cablePrefab);
    }

    /// <summary>
    /// Continue cable on existing master cable.
    /// </summary>
    public virtual void ContinueCable(RaycastHit point)
    {
        // This only runs while no cable is being laid, so an active master cable is never swapped
        // out mid-run.
        if (currentMasterCable != null) return;
        var connector = point.collider.GetComponent<TConnector>();
        // Passing false reactivates the connector at its current scale rather than halving it
        // again.
        connector.ActivateConnector(false);
        currentMasterCable = connector.GetComponentInParent<TMasterCable>();

        CreateNewCable(connector.transform, cablePrefab);
    }

    /// <summary>
    /// Instantiates new cable at existing startPoint
    /// </summary>
    protected virtual void CreateNewCable(Transform startPoint, ObiSolver cableVariant)
    {
        var cable = Instantiate(cableVariant, startPoint);
        NewCableCreated?.Invoke(cable);

        // This applies to the segment from the previous call, because currentCableSegment is
        // reassigned below, and it is skipped when the color matches the last one set.
        SetCableColor(defaultCableColor);

        // Only master prefabs start a new master cable; any other variant needs currentMasterCable
        // to be set already, or the Add below fails.
        if (cableVariant == masterPrefab)
        {
            currentMasterCable = cable.GetComponentInChildren<TMasterCable>();
            _cables.Add(currentMasterCable);
        }

        currentCableSegment = cable.GetComponentInChildren<TConnectibleCable>();
        currentMasterCable.cableSegments.Add(currentCableSegment.mainCableSolver);

        currentCableSegment.initialAttachment.target = startPoint;
    }

    /// <summary>
    /// Instantiates new cable at startPoint with attach position.
    /// </summary>
    protected virtual void CreateNewCable(Transform startPoint, Transform attachPoint, ObiSolver cableVariant)
    {
        // The start is pulled back by depth against the attach point's forward direction, e.g.
        // with depth 0.01 and forward (0,0,1) at (2,1,5) it becomes (2,1,4.99).
        var startPointPosition = attachPoint.position - attachPoint.forward * depth;
        startPoint.position = startPointPosition;

        var cable = Instantiate(cableVariant, startPoint);
        NewCableCreated?.Invoke(cable);

        SetCableColor(defaultCableColor);

        if (cableVariant == masterPrefab)
        {
            currentMasterCable = cable.GetComponentInChildren<TMasterCable>();
            _cables.Add(currentMasterCable);
        }

        currentCableSegment = cable.GetComponentInChildren<TConnectibleCable>();
        currentMasterCable.cableSegments.Add(currentCableSegment.mainCableSolver);

        currentCableSegment.initialAttachment.target = startPoint;
    }

    /// <summary>
    /// Instantiates new cable at startPoint with attach position.
    /// </summary>
    protected virtual void CreateNewCableAtPoint(Transform startPoint, Vector3 attachPoint, ObiSolver cableVariant)
    {
        // Unlike the Transform overload, no depth offset is applied; the point is used as given.
        startPoint.position = attachPoint;

        var cable = Instantiate(cableVariant, startPoint);
        NewCableCreated?.Invoke(cable);

        SetCableColor(defaultCableColor);

        if (cableVariant == masterPrefab)
        {
            currentMasterCable = cable.GetComponentInChildren<TMasterCable>();
            _cables.Add(currentMasterCable);
        }

        currentCableSegment = cable.GetComponentInChildren<TConnectibleCable>();
        currentMasterCable.cableSegments.Add(currentCableSegment.mainCableSolver);

        currentCableSegment.initialAttachment.target = startPoint;
    }

    /// <summary>
    /// Removes segment if it is connected to master cable. End cable process without destroying master cable.
    /// </summary>
    public virtual void EndCable()
    {
        // This does nothing unless a cable is being laid, so calling it twice is harmless.
        if (currentMasterCable == null || currentCableSegment == null) return;

        // Only the unfinished segment that follows the cursor is dropped; the segments already
        // laid stay.
        currentMasterCable.cableSegments.Remove(currentCableSegment.mainCableSolver);
        Destroy(currentCableSegment.gameObject);
        // This must run before currentMasterCable is cleared because the check reads it.
        CableDestroyCheck();
        currentMasterCable = null;
        currentCableSegment = null;
    }

    /// <summary>
    /// Base check for master cable destroy condition.
    /// </summary>
    protected virtual void CableDestroyCheck()
    {
        // A master cable is destroyed once its last segment is gone.
        if (currentMasterCable.cableSegments.Count == 0)
        {
            _cables.Remove(currentMasterCable);
            Destroy(currentMasterCable.gameObject);
        }
    }

    /// <summary>
    /// Cable line color method.
    /// </summary>
    /// <param name="color">new color of cable.</param>
    public void SetCableColor(Color color)
    {
        // The cached color is kept across segments, so a new segment can keep its prefab material
        // when the requested color equals the last one set.
        if (currentCableSegment == null || (_currentCableColor == color)) return;

        // The material is copied so the color change does not alter the shared prefab material on
        // other cables.
        Material mat = new Material(currentCableSegment.cableRenderer.material);

        currentCableSegment.cableRenderer.material = mat;
        currentCableSegment.connectorObject.connectorRenderer.material = mat;
        mat.color = color;
        _currentCableColor = color;
    }

    /// <summary>
    /// Sets cable under mouse.
    /// </summary>
    /// <param name="point">raycasted position for cable to follow.</param>
    public void FollowRaycast(Vector3 point)
    {
        // A zero vector is taken to mean no hit, so the connector stays where it is.
        if (currentCableSegment == null || point == Vector3.zero)
            return;
        currentCableSegment.connectorObject.transform.position = point;
    }

    /// <summary>
    /// Base method for placing static colliders along cable when adding new point.
    /// </summary>
    protected virtual bool AddCollidersAlongCable(Vector3 start, Vector3 end)
    {
        var direction = (end - start).normalized;
        var distance = Vector3.Distance(start, end);

        // There is always at least one collider, e.g. a distance of 1.3 with spacing 0.5 gives 2
        // and a distance of 0.2 gives 1.
        var colliderCount = Mathf.Max(1, Mathf.FloorToInt(distance / colliderSpacing));

        for (int i = 0; i < colliderCount; i++)
        {
            // Positions start one spacing from start, so a single collider on a short run can sit
            // past the end point.
            var colliderPosition = start + direction * (colliderSpacing * (i + 1));

            var col = Instantiate(cableColliderPrefab,
                colliderPosition, Quaternion.identity);

            // Parenting to the segment removes the colliders along with it.
            col.transform.parent = currentCableSegment.transform;
            col.GetComponent<RemovalPoint<TConnector>>().cable =
                currentCableSegment;
            _currentColliders.Add(col);
        }
        return true;
    }

    /// <summary>
    /// Base cable lenght decrease method.
    /// </summary>
    /// <param name="point">Hit info. Uses raycast hit point to calculate cable length.</param>
    protected virtual void DecreaseCable(RaycastHit point)
    {
        DependencyManager.audioManager.PlaySound(Sound.CableLaying);
        var distance = Vector3.Distance(currentCableSegment.initialAttachment.target.position, point.point);

        // Using up the held cable cancels its usage, which ends the cable: the segment just laid is
        // kept out of that, and the caller ends the cable once it is done with it.
        var laidSegment = currentCableSegment;
        currentCableSegment = null;
        Singleton<InventoryController>.Instance.SubtractItemUsingValue(distance);
        currentCableSegment = laidSegment;
        DependencyManager.statsManager.AddCableLength(distance);
    }
}
