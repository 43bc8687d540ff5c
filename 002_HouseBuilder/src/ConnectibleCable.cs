using Obi;
using UnityEngine;

/// <summary>
/// Abstract connetible cable, its child prefab relies on obi solver. 
/// </summary>
public abstract class ConnectibleCable<TConnector> : MonoBehaviour where TConnector : Connector
{
    [Header("Obi references")] public ObiSolver mainCableSolver;
    public ObiRope cablePart;
    public ObiParticleAttachment initialAttachment;

    [Space]
    [Header("References")]
    public TConnector connectorObject;

    /// <summary>
    /// Reference to cable renderer, used for color change.
    /// </summary>
    public Renderer cableRenderer;

    public virtual void Awake()
    {
        if (mainCableSolver == null)
        {
            // Segment prefabs sit under their own solver, which is also the entry the master cable
            // tracks.
            mainCableSolver = GetComponentInParent<ObiSolver>();
        }

        if (cableRenderer == null)
        {
            cableRenderer = GetComponent<MeshRenderer>();
        }
    }

    /// <summary>
    /// Remove cable from master cable.
    /// </summary>
    public virtual void RemoveCable()
    {
        // The whole solver object is destroyed, not just this component, and the master cable is
        // not destroyed even if its list becomes empty.
        connectorObject.masterCable.cableSegments.Remove(mainCableSolver);
        Destroy(mainCableSolver.gameObject);
    }
}
