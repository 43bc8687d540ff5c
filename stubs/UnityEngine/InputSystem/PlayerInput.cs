// Stand-in for the Input System package's PlayerInput component: while enabled it keeps one action
// map of its actions asset enabled (the default map, else the first) and has a control scheme
// (its default one, until the host switches it: EngineHost.SwitchControlScheme). With the
// InvokeUnityEvents behaviour, each action event is invoked on its action's started, performed and
// canceled callbacks.
using System;
using UnityEngine.Events;

namespace UnityEngine.InputSystem
{
    public enum PlayerNotifications { SendMessages, BroadcastMessages, InvokeUnityEvents, InvokeCSharpEvents }

    public class PlayerInput : MonoBehaviour
    {
        /// <summary>The event the scene file wires to an action, named "Map/Action".</summary>
        [Serializable]
        public class ActionEvent : UnityEvent<InputAction.CallbackContext>
        {
            public string actionName;
            public ActionEvent() { }
            public ActionEvent(InputAction action) => actionName = action.actionMap == null ? action.name : action.actionMap.name + "/" + action.name;
        }

        [SerializeField] private PlayerNotifications notifications;
        [SerializeField] private ActionEvent[] events;
        [SerializeField] private InputActionAsset asset;
        [SerializeField] private string defaultMap;
        [SerializeField] private string defaultScheme;
        [NonSerialized] private InputActionMap map;
        [NonSerialized] internal string scheme;

        public InputActionAsset actions
        {
            get => asset;
            set
            {
                if (asset == value) return;
                bool live = Engine.IsRunning(this);
                if (live) Deactivate();
                asset = value;
                if (live) Activate();
            }
        }

        public string defaultActionMap { get => defaultMap; set => defaultMap = value; }
        public string defaultControlScheme { get => defaultScheme; set => defaultScheme = value; }
        public string currentControlScheme => scheme;
        public PlayerNotifications notificationBehavior { get => notifications; set => notifications = value; }
        public ActionEvent[] actionEvents { get => events; set => events = value; }

        /// <summary>Setting it disables the map in use and enables the new one.</summary>
        public InputActionMap currentActionMap
        {
            get => map;
            set
            {
                map?.Disable();
                map = value;
                map?.Enable();
            }
        }

        private void OnEnable() => Activate();
        private void OnDisable() => Deactivate();

        private void Activate()
        {
            if (asset == null) return;
            scheme = defaultScheme;
            foreach (InputActionMap m in asset.actionMaps)
                foreach (InputAction a in m.actions) { a.started += Triggered; a.performed += Triggered; a.canceled += Triggered; }
            currentActionMap = asset.FindActionMap(defaultMap ?? "") ?? (asset.actionMaps.Count > 0 ? asset.actionMaps[0] : null);
        }

        private void Deactivate()
        {
            foreach (InputActionMap m in asset?.actionMaps ?? Array.Empty<InputActionMap>())
                foreach (InputAction a in m.actions) { a.started -= Triggered; a.performed -= Triggered; a.canceled -= Triggered; }
            map?.Disable();
            map = null;
            scheme = null;
        }

        private void Triggered(InputAction.CallbackContext context)
        {
            if (notifications != PlayerNotifications.InvokeUnityEvents) return;
            foreach (ActionEvent e in events ?? Array.Empty<ActionEvent>())
                if (asset.FindAction(e.actionName) == context.action) e.Invoke(context);
        }
    }
}
