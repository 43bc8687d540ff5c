/*
 * Finds the interactable under the mouse and triggers it on the interact input. While
 * SearchingForInteraction is set, Update casts a ray from originCamera each frame, remembers the
 * IInteractable it hits, and enables that object's OutlineObject while disabling the previous one.
 * While IsActive is set, a press calls Interact on the remembered target. Unless the controller is
 * demounting, the press then checks whether the current spot's assemblable is correctly assembled.
 * If it is, input pauses and the controller closes after 1.25 seconds.
 */
using Systems;
using UnityEngine;
using UnityEngine.InputSystem;
using HouseBuilder.Assembling;
using HouseBuilder.Interactions;


public class InterfaceInteraction : MonoBehaviour, IInputAction
{   
    [SerializeField] InputActionReference interactAction;
    [SerializeField] Camera originCamera;
    bool _interacting;

    [SerializeField] LayerMask layerMask;

    [Space]
    [SerializeField] AssemblingController _controller;
    public IInteractable _interactable;
    OutlineObject _outlineObject;
    OutlineObject _previousOutlineObject;
    /// <summary>
    /// Static, so it is shared by every instance. OnEnable sets it to true and OnDisable to false,
    /// and cable plugs toggle it while carried.
    /// </summary>
    public static bool SearchingForInteraction { get; set; }
    public bool IsActive { get; set; }

    private void OnEnable()
    {
        // Clears targets from a previous session so that a stale object cannot be triggered before
        // the first search.
        _interactable = null;
        _outlineObject = null;
        _previousOutlineObject = null;

        IsActive = true;
        SearchingForInteraction = true;
        
        interactAction.action.Enable();
    }
    private void OnDisable()
    {
        if(_outlineObject != null)
        {
            _outlineObject.enabled = false;
        }
        if(_previousOutlineObject != null)
        {
            _previousOutlineObject.enabled = false;
        }
        _interactable = null;
        _outlineObject = null;
        _previousOutlineObject = null;

        SearchingForInteraction = false;

        interactAction.action.Disable();
    }

    void Update()
    {
        if (SearchingForInteraction)
            InteractionSearch();
        if (IsActive)
            CheckForInput();
    }
    void InteractionSearch()
    {
        // Without a camera, a warning is logged every frame and the default ray is still cast.
        Ray ray = new();

        if (originCamera)
        {
            ray = originCamera.ScreenPointToRay(Input.mousePosition);
        }
        else
        {
            Debug.LogWarning("Origin camera not assigned for " + name);
        }

        // Only colliders on layerMask within 100 units count.
        if (Physics.Raycast(ray, out RaycastHit hit, 100f, layerMask))
        {
            if (hit.collider.TryGetComponent<IInteractable>(out var interactable))
            {
                _interactable = interactable;

                if (hit.collider.TryGetComponent<OutlineObject>(out var outlineObject))
                {
                    // The current outline becomes the previous one, and it is disabled only if it
                    // belongs to a different object, so hovering the same object keeps its outline
                    // lit.
                    _previousOutlineObject = _outlineObject;
                    _outlineObject = outlineObject;
                    _outlineObject.enabled = true;
                    if (_previousOutlineObject != null && _previousOutlineObject != _outlineObject)
                    {
                        _previousOutlineObject.enabled = false;
                    }

                }
                else if (_outlineObject != null)
                {
                    _outlineObject.enabled = false;
                    _outlineObject = null;
                }

            }
            else
            {
                if(_outlineObject != null)
                {
                    _outlineObject.enabled = false;
                }
                _outlineObject = null;
                _interactable = null;
                return;
            }
        }
        else
        {
            if (_outlineObject != null)
            {
                _outlineObject.enabled = false;
            }
            _outlineObject = null;
            _interactable = null;
        }
    }
    public void CheckForInput()
    {
        // While a cable is carried, the search is paused, so the plug stays the target and the
        // next press drops it.
        if (_interactable == null)
            return;

        if (interactAction.action.WasPressedThisFrame())
        {
            Debug.Log(_interactable);
            _interactable.Interact();
            if (!_controller.demounting)
            {
                AutoAssembleCheck();
            }
        }
    }

    void AutoAssembleCheck()
    {
        if(_controller.CurrentSpot.LinkedAssemblable.CorrectlyAssembled)
        {
            IsActive = false;
            // IsActive is cleared first so that no press acts during the delay. Invoke looks the
            // method up by name, so the string must match CallForControllerClose.
            Invoke("CallForControllerClose", 1.25f);
        }
    }

    void CallForControllerClose()
    {
        _controller.Close();
        IsActive = true;
    }
}
