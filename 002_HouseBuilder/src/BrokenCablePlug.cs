/*
 * Lets the player pick up a cable end in the assembling view, drag it with the mouse and drop it
 * into a TerminalClips spring terminal. One interaction starts carrying and the next one drops.
 * While the plug is carried, Update finds the nearest clip in the world XY plane each frame, shows
 * that clip's preview if it is free and within tolerance, and moves the plug under the cursor. A
 * drop either snaps the plug onto the clip and reparents it, or sends it back to its start
 * position. Global hover search and drag rotation are paused while carrying and restored on the
 * drop. A phase cable deals damage instead when its spot sends power.
 */
using System.Linq;
using UnityEngine;
using HouseBuilder;
using HouseBuilder.Assembling;
using Systems;

public class BrokenCablePlug : MonoBehaviour, HouseBuilder.Interactions.IInteractable
{
    [Header("ScrewPoints")]
    public TerminalClips[] goal;

    [SerializeField] private bool phaseCable;
    [Header("References")]
    [SerializeField] private GameObject initialParent;
    [SerializeField] AssemblingSpot linkedAssemblingSpot;
    /// <summary>
    /// This field is not serialized, so Start always fills it from the AssemblingController's
    /// camera.
    /// </summary>
    Camera _originCamera;

    [Header("Specification")]
    [SerializeField] private float tolerance = 0.5f;

    public TerminalClips currentlyPluggedPoint { get; set; }

    public bool Plugged { get; set; }

    /// <summary>
    /// Compares by reference, so it is false while nothing is plugged or the plug sits in a clip
    /// outside goal.
    /// </summary>
    public bool CorrectlyPlugged {
        get
        {
            return goal.Contains(currentlyPluggedPoint);
        }
    }

    Vector3 _positionBeforePlugging;
    Vector3 _initialPosition;
    bool _isCarried;
    /// <summary>
    /// Gathered once in Start, so clips created afterwards are never candidates.
    /// </summary>
    TerminalClips[] _allClips;
    TerminalClips _closestClip;
    TerminalClips _previousClosestClip;
    /// <summary>
    /// The distance cached by the last carried Update. It is read when the plug is dropped.
    /// </summary>
    float _minDistance;
    IShockSource _potentialShockSource;

    void Start()
    {
        _allClips = FindObjectsOfType<TerminalClips>();
        _initialPosition = transform.position;

        AssemblingController controller = FindObjectOfType<AssemblingController>();
        if (_originCamera == null)
            _originCamera = controller.assemblingCamera;
        if(linkedAssemblingSpot == null)
            linkedAssemblingSpot = controller.CurrentSpot;

        // Looked up on the spot itself only. With no shock source found, the phase cable never
        // shocks.
        _potentialShockSource = linkedAssemblingSpot.GetComponent<IShockSource>();
    }

    private void Update()
    {
        if (!_isCarried)
            return;

        UpdatePossibleSpot(out _closestClip, out _minDistance);
        MoveToCursor();
    }

    void MoveToCursor()
    {
        // Keeping the current camera depth lets the plug follow the cursor without moving toward
        // or away from the camera.
        float distanceToScreen = _originCamera.WorldToScreenPoint(gameObject.transform.position).z;
        transform.position = _originCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, distanceToScreen));
    }
    void ToggleInterfaceInteraction()
    {
        if (_isCarried)
        {
            // Uses the nearest clip and distance found in the last carried Update.
            CheckForPossibleConnectionPoints(_closestClip, _minDistance);
            _isCarried = false;
            if(_closestClip != null)
            {
                _closestClip.previewPoint.SetActive(false);
            }
            
            // Resumes the global hover search and drag rotation that were paused when carrying
            // began.
            InterfaceInteraction.SearchingForInteraction = true;
            DragRotation.DragEnabled = true;
        }
        else
        {
            _isCarried = true;
            InterfaceInteraction.SearchingForInteraction = false;
            DragRotation.DragEnabled = false;
        }
    }
    void UpdatePossibleSpot(out TerminalClips closestPoint, out float minDistance)
    {
        minDistance = Mathf.Infinity;
        // With no clips found, goal[0] comes back with an infinite distance, so a drop returns the
        // plug to its start.
        closestPoint = goal[0];

        foreach (TerminalClips point in _allClips)
        {
            float distance = CalculateDistanceToClosestPoint(point.attachmentPoint.position);

            if (distance < minDistance)
            {
                // When a nearer clip appears, the old nearest clip's preview is hidden. Example
                // with tolerance 0.5: clip A at 0.8 is seen first, then clip B at 0.3, so A's
                // preview goes off and B's comes on if B is neither pressed nor taken.
                if(_previousClosestClip != null && _previousClosestClip != point)
                {
                    _previousClosestClip.previewPoint.SetActive(false);
                }
                minDistance = distance;
                closestPoint = point;

                if (minDistance < tolerance && !closestPoint.ClipsPressed && !closestPoint.Taken)
                {
                    closestPoint.previewPoint.SetActive(true);
                }
                _previousClosestClip = closestPoint;
            }
        }
    }
    void CheckForPossibleConnectionPoints(TerminalClips closestPoint, float minDistance)
    {
        if (!closestPoint.ClipsPressed && !closestPoint.Taken && minDistance < tolerance)
        {
            ConnectPlugToPoint(closestPoint);
        }
        else
        {
            transform.position = _initialPosition;
        }
    }
    float CalculateDistanceToClosestPoint(Vector3 targetPosition)
    {
        // Z is ignored. Example: a plug at (1,2,5) and a clip attachment at (1,2.3,0) are 0.3
        // apart, which is within the default 0.5 tolerance.
        Vector3 objectPositionLocal = new Vector3(transform.position.x, transform.position.y, 0);
        Vector3 targetPositionLocal = new Vector3(targetPosition.x, targetPosition.y, 0);
        return Vector3.Distance(objectPositionLocal, targetPositionLocal);
    }
    void ConnectPlugToPoint(TerminalClips pointToPlug)
    {
        // Remembered so that unplugging puts the plug back where it was dropped, not at its start
        // position.
        _positionBeforePlugging = transform.position;
        currentlyPluggedPoint = pointToPlug;
        pointToPlug.Taken = true;
        pointToPlug.previewPoint.SetActive(false);
        transform.position = pointToPlug.attachmentPoint.position;
        // Parenting to the clip makes the plug follow the clip's tweened rotation.
        transform.parent = pointToPlug.gameObject.transform;
        Plugged = true;

        DependencyManager.audioManager.PlaySound(Sound.ConnectingCableInMiniGame);
        // The objective sound plays in addition to the connect sound, only for a clip listed in
        // goal.
        if(CorrectlyPlugged)
            DependencyManager.audioManager.PlaySound(Sound.QuestObjectiveCompleted);
    }
    void DisconnectPlugFromPoint()
    {
        transform.position = _positionBeforePlugging;
        transform.parent = initialParent.transform;
        currentlyPluggedPoint.Taken = false;
        currentlyPluggedPoint = null;
        Plugged = false;

        DependencyManager.audioManager.PlaySound(Sound.ConnectingCableInMiniGame);
    }
    public void Interact()
    {
        // A live phase cable only deals damage. It neither moves nor changes its plugged state.
        if (phaseCable && _potentialShockSource != null && _potentialShockSource.SendsPower())
        {
            Singleton<DamageManager>.Instance.TriggerDamage();
            if(TutorialManager.gameplayTutorialPassed)
                Singleton<TutorialManager>.Instance.ShowTutorial("ElectricShock", null, null);
        }
        else
        {
            if (Plugged)
            {
                // A plugged cable can only be pulled while its clip is open. While the clip is
                // pressed, the interaction does nothing.
                if (!currentlyPluggedPoint.ClipsPressed)
                {
                    DisconnectPlugFromPoint();
                }
                else
                    return;
            }
            // After a disconnect, this toggle starts carrying straight away, so the plug is picked
            // up in the same interaction.
            ToggleInterfaceInteraction();
        }
    }
    public string GetInteractionPrompt() => string.Empty;

}
