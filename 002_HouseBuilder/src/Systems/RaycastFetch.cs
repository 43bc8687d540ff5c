/*
 * Generic base for components that, on every active frame, cast a ray from the main camera through
 * the screen centre and take a component of type T from the collider it hits. A hit on a blocking
 * collider, a collider without T, or an inactive frame clears the target, the last hit and the
 * outline through Skip. Subclasses override the FetchedComponent setter to react to each new
 * target, and read LastRaycastHit for where the ray landed.
 */
using UnityEngine;

namespace Systems
{
    public abstract class RaycastFetch<T> : MonoBehaviour, IInputAction
    {
        [SerializeField] protected LayerMask layerMask;
        [SerializeField] protected LayerMask additionalLayerMask;
        [SerializeField] protected LayerMask blockingLayerMask;

        /// <summary>
        /// Static, so there is one value per type argument, shared by all fetchers of that T.
        /// </summary>
        public static float MaxInteractionDistance = 3f;

        protected ActionPrompt ActionPrompt;

        protected RaycastHit LastRaycastHit;

        protected OutlineObject OutlineObject;
        protected T CurrentFetchedComponent;
        protected T PreviousFetchedComponent;
        private OutlineObject _previousOutlineObject;
        private readonly RaycastDistanceComparer _raycastDistanceComparer = new RaycastDistanceComparer();
        public bool IsActive { get; set; }

        protected virtual T FetchedComponent
        {
            get { return CurrentFetchedComponent; }
            set
            {
                PreviousFetchedComponent = CurrentFetchedComponent;
                CurrentFetchedComponent = value;
            }
        }

        public virtual void Start()
        {
            IsActive = true;
            ActionPrompt = FindObjectOfType<ActionPrompt>();
            if (!ActionPrompt)
            {
                Debug.LogError("No interaction prompt object found");
            }
        }

        public virtual void Update()
        {
            if (IsActive)
            {
                FetchWithRaycast();
            }
            else
            {
                Skip();
            }
        }

        private void FetchWithRaycast()
        {
            var cameraCenterRay = new Ray();

            if (Camera.main)
            {
                cameraCenterRay = Camera.main.ScreenPointToRay(HouseBuilder.Core.Constants.CenterPoint);
            }
            else
            {
                Debug.LogWarning("Main camera not present in the scene, interaction may not work properly");
                return;
            }

            // Blocking layers are part of the mask so that a blocking collider in front stops the
            // ray there, and the objects behind it are never fetched.
            if (Physics.Raycast(cameraCenterRay, out var hit, MaxInteractionDistance,
                    layerMask | additionalLayerMask | blockingLayerMask))
            {
                LastRaycastHit = hit;

                if (BlockingObjectDetected(hit.collider))
                {
                    Skip();
                    return;
                }

                // T must sit on the hit collider's own object; components on parent objects are
                // not found.
                if (hit.collider.TryGetComponent(out T fetchedComponent))
                {
                    FetchedComponent = fetchedComponent;

                    if (hit.collider.TryGetComponent(out OutlineObject outlineObject))
                    {
                        // Only an outline that is no longer targeted is turned off, so the same
                        // outline does not flicker between frames.
                        if (_previousOutlineObject != null && _previousOutlineObject != outlineObject)
                            _previousOutlineObject.enabled = false;

                        OutlineObject = outlineObject;
                        OutlineObject.enabled = true;
                        _previousOutlineObject = OutlineObject;
                    }
                    else if (_previousOutlineObject != null)
                    {
                        _previousOutlineObject.enabled = false;
                        _previousOutlineObject = null;
                    }
                }
                else
                {
                    Skip();
                }
            }
            else
            {
                Skip();
            }
        }

        protected virtual bool BlockingObjectDetected(Collider collidingObject)
        {
            // The layer test shifts a bit for the object's layer; for layer 8, 1 << 8 is 256, and
            // a nonzero AND means that layer is in the blocking mask.
            if (collidingObject.GetComponent<BlockAction>() || (blockingLayerMask & (1 << collidingObject.gameObject.layer)) != 0)
            {
                return true;
            }

            return false;
        }

        private void Skip()
        {
            if (OutlineObject != null)
                OutlineObject.enabled = false;
            LastRaycastHit = new RaycastHit();
            FetchedComponent = default;
            if (_previousOutlineObject != null)
            {
                _previousOutlineObject.enabled = false;
                _previousOutlineObject = null;
            }

            OutlineObject = null;
        }
    }
}
