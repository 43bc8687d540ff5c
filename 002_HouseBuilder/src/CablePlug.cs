/*
 * Lets the player drag a cable end from its start position onto a ScrewPoint in the assembling
 * view. One interaction starts carrying and the next one drops. While the plug is carried, Update
 * finds the nearest screw point in the world XY plane each frame, keeps only that point's preview
 * lit when it can accept the plug, and moves the plug under the cursor. A valid drop snaps the
 * plug onto the point's attachmentPoint and reparents it; any other drop sends it back to its
 * start. Hover search and drag rotation are paused while carrying. A phase cable under power deals
 * damage instead.
 */
using System.Linq;
using UnityEngine;
using HouseBuilder;
using HouseBuilder.Assembling;
using Systems;

public class CablePlug : MonoBehaviour, HouseBuilder.Interactions.IInteractable
{
    [Header("ScrewPoints")]
    [SerializeField] private ScrewPoint[] goal;

    [SerializeField] private bool phaseCable;
    [Header("References")]
    [SerializeField] private GameObject initialParent;
    [SerializeField] AssemblingSpot linkedAssemblingSpot;
    /// <summary>
    /// This field is not serialized, so Start always assigns the AssemblingController's camera.
    /// </summary>
    Camera _originCamera;

    [Header("Specification")]
    [SerializeField] private float tolerance = 0.5f;

    public ScrewPoint currentlyPluggedPoint { get; set; }

    public bool Plugged { get; set; }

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
    /// A snapshot taken in Start, so screw points created later are never candidates.
    /// </summary>
    ScrewPoint[] _allScrewPoints;
    ScrewPoint _closestPoint;
    ScrewPoint _previousClosestPoint;
    float _minDistance;
    IShockSource _potentialShockSource;

    void Start()
    {
        _allScrewPoints = FindObjectsOfType<ScrewPoint>();
        _initialPosition = transform.position;

        AssemblingController controller = FindObjectOfType<AssemblingController>();
        if (_originCamera == null)
            _originCamera = controller.assemblingCamera;
        if(linkedAssemblingSpot == null)
            linkedAssemblingSpot = controller.CurrentSpot;

        // The search runs from the spot upward, so a shock source on the spot or on any ancestor
        // counts.
        _potentialShockSource = linkedAssemblingSpot.GetComponentInParent<IShockSource>();
    }


    private void Update()
    {
        if (!_isCarried)
            return;
            
        UpdatePossibleSpot(out _closestPoint, out _minDistance);
        MoveToCursor();
    }

    void MoveToCursor()
    {
        // Keeping the plug's current camera depth moves it only across the screen plane, following
        // the cursor.
        float distanceToScreen = _originCamera.WorldToScreenPoint(gameObject.transform.position).z;
        transform.position = _originCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, distanceToScreen));

    }
    void ToggleInterfaceInteraction()
    {
        if (_isCarried)
        {
            // Acts on the nearest point and distance from the last carried Update.
            CheckForPossibleConnectionPoints(_closestPoint, _minDistance);

            _isCarried = false;         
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
    void CheckForPossibleConnectionPoints(ScrewPoint closestPoint, float minDistance)
    {
        // A point accepts the plug only when its screw is out (IsEmpty), no other plug holds it,
        // and the drop is within tolerance. Otherwise the plug jumps back to its start position.
        if (closestPoint.IsEmpty && !closestPoint.Taken && minDistance < tolerance)
        {
            ConnectPlugToPoint(closestPoint);
        }
        else
        {
            transform.position = _initialPosition;
        }
    }
    void UpdatePossibleSpot(out ScrewPoint closestPoint, out float minDistance)
    {
        minDistance = Mathf.Infinity;
        // If no screw points exist, goal[0] is returned with an infinite distance, so a drop goes
        // back to the start.
        closestPoint = goal[0];

        foreach (ScrewPoint point in _allScrewPoints)
        {
            // The distance is measured to the point's own transform, while a successful plug snaps
            // to attachmentPoint.
            float distance = CalculateDistanceToClosestPoint(point.transform.position);

            if (distance < minDistance)
            {
                if(_previousClosestPoint != null && _previousClosestPoint != point)
                {
                    _previousClosestPoint.previewPoint.SetActive(false);
                }
                minDistance = distance;
                closestPoint = point;

                // Each new nearest point has its preview switched on or off here, so a nearest
                // point that is screwed, taken or out of tolerance shows nothing.
                if (minDistance < tolerance && closestPoint.IsEmpty && !closestPoint.Taken)
                {
                    closestPoint.previewPoint.SetActive(true);
                }
                else
                    closestPoint.previewPoint.SetActive(false);

                _previousClosestPoint = closestPoint;
            }
        }
    }
    float CalculateDistanceToClosestPoint(Vector3 targetPosition)
    {
        // Z is dropped. Example: a plug at (0,0,4) and a point at (0.3,0.4,0) are 0.5 apart, which
        // is not below the default tolerance, so no preview shows and a drop there fails.
        Vector3 objectPositionLocal = new Vector3(transform.position.x, transform.position.y, 0);
        Vector3 targetPositionLocal = new Vector3(targetPosition.x, targetPosition.y, 0);
        return Vector3.Distance(objectPositionLocal, targetPositionLocal);
    }

    void ConnectPlugToPoint(ScrewPoint pointToPlug)
    {
        // Remembered so that unplugging restores the drop position, not the start position.
        _positionBeforePlugging = transform.position;
        currentlyPluggedPoint = pointToPlug;
        pointToPlug.Taken = true;
        pointToPlug.previewPoint.SetActive(false);
        transform.position = pointToPlug.attachmentPoint.position;
        // Reparenting makes the plug move with the screw point from now on.
        transform.parent = pointToPlug.gameObject.transform;
        Plugged = true;
        DependencyManager.audioManager.PlaySound(Sound.ConnectingCableInMiniGame);
        if (CorrectlyPlugged)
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
        // Under power, a phase cable only triggers damage, plus the shock tutorial once the
        // gameplay tutorial has been passed.
        if (phaseCable && _potentialShockSource.SendsPower())
        {
            Singleton<DamageManager>.Instance.TriggerDamage();
            if(TutorialManager.gameplayTutorialPassed)
                Singleton<TutorialManager>.Instance.ShowTutorial("ElectricShock", null, null);
        }
        else
        {
            if (Plugged)
            {
                // A plug can only be pulled while the screw is still out. Once the screw is in,
                // the interaction is ignored.
                if (currentlyPluggedPoint.IsEmpty)
                {
                    DisconnectPlugFromPoint();
                }
                else
                    return;
            }
            // Runs after a disconnect as well, so pulling a plug starts carrying it at once.
            ToggleInterfaceInteraction();
        }
    }
    public string GetInteractionPrompt() => string.Empty;

}
