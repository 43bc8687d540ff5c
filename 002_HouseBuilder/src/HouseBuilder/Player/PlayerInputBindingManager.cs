using UnityEngine;
using UnityEngine.InputSystem;

namespace HouseBuilder.Player
{
    public class PlayerInputBindingManager : MonoBehaviour
    {
        /// <summary>
        /// Static and filled in Awake, so GetKeyBind only works after an Awake has run.
        /// </summary>
        static PlayerInput _playerInput;

        /// <summary>
        /// This method takes gameObject('Player') and gets device-related keybinds
        /// </summary>
        public void Awake()
        {
            _playerInput = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerInput>();

            if (!_playerInput)
            {
                Debug.LogError("No object with Player tag in the scene, unable to fetch bindings.");
            }
        }

        /// <summary>
        /// Returns keybine for Gamepad or Keyboard&Mouse
        /// </summary>
        /// <param name="actionName"> Action name from 'Player' actionMap </param>
        /// <returns> String with keybnind </returns>
        public static string GetKeyBind(string actionName)
        {
            // Binding index 1 is read for the Gamepad scheme and 0 for any other, so the action's
            // bindings must follow that order.
            var device = _playerInput.currentControlScheme == "Gamepad" ? 1 : 0;

            // Example: "Tap E" becomes "TAP E", then " E", then "E" after the trim.
            return _playerInput.currentActionMap.FindAction(actionName).GetBindingDisplayString(device).ToUpper()
                .Replace("TAP", "").Replace("  ", " ").Trim();
        }
    }
}
