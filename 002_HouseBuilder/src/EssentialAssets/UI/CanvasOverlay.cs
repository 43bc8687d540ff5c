using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace EssentialAssets.UI
{
    /// <summary>
    /// A canvas shown over the game. Open shows it, frees the cursor and stops the player's
    /// controls; Close hides it and gives them back. The toggle action opens and closes it.
    /// </summary>
    public class CanvasOverlay : MonoBehaviour
    {
        [SerializeField] private Canvas canvas;

        [Space]
        [SerializeField] protected InputActionReference toggleActionReference;
        [SerializeField] protected InputActionReference alternativeCloseButton;

        /// <summary>
        /// Raised with the new state each time the overlay opens or closes.
        /// </summary>
        public UnityEvent<bool> onStateChanged = new UnityEvent<bool>();

        /// <summary>
        /// True while the canvas is shown.
        /// </summary>
        public bool IsActive => canvas.enabled;

        public virtual void Awake()
        {
            if (toggleActionReference)
            {
                toggleActionReference.action.performed += Toggle;
            }

            if (alternativeCloseButton)
            {
                alternativeCloseButton.action.performed += Close;
            }
        }

        public virtual void OnDestroy()
        {
            if (toggleActionReference)
            {
                toggleActionReference.action.performed -= Toggle;
            }

            if (alternativeCloseButton)
            {
                alternativeCloseButton.action.performed -= Close;
            }
        }

        public virtual void Toggle(InputAction.CallbackContext context)
        {
            if (IsActive)
            {
                Close();
            }
            else
            {
                Open();
            }
        }

        /// <summary>
        /// An overlay already open stays as it is.
        /// </summary>
        public virtual void Open()
        {
            if (IsActive)
            {
                return;
            }

            SetState(true);
        }

        /// <summary>
        /// Opens even when already open, showing the canvas and freeing the cursor again.
        /// </summary>
        public void ForceOpen()
        {
            SetState(true);
        }

        /// <summary>
        /// A closed overlay stays as it is, so a close input outside it leaves the cursor alone.
        /// </summary>
        public virtual void Close()
        {
            if (!IsActive)
            {
                return;
            }

            SetState(false);
        }

        public void Close(InputAction.CallbackContext context)
        {
            Close();
        }

        private void SetState(bool state)
        {
            canvas.enabled = state;
            Singleton<Crosshair>.Instance.SetCursorActivity(state);
            onStateChanged.Invoke(state);
        }
    }
}
