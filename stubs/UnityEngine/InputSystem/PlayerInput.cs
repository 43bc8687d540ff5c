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

        [SerializeField] private PlayerNotifications m_NotificationBehavior;
        [SerializeField] private ActionEvent[] m_ActionEvents;
        [SerializeField] private InputActionAsset m_Actions;
        [SerializeField] private string m_DefaultActionMap;
        [SerializeField] private string m_DefaultControlScheme;
        [NonSerialized] private InputActionMap map;
        [NonSerialized] internal string scheme;

        public InputActionAsset actions
        {
            get => m_Actions;
            set
            {
                if (m_Actions == value) return;
                bool live = Engine.IsRunning(this);
                if (live) Deactivate();
                m_Actions = value;
                if (live) Activate();
            }
        }

        public string defaultActionMap { get => m_DefaultActionMap; set => m_DefaultActionMap = value; }
        public string defaultControlScheme { get => m_DefaultControlScheme; set => m_DefaultControlScheme = value; }
        public string currentControlScheme => scheme;
        public PlayerNotifications notificationBehavior { get => m_NotificationBehavior; set => m_NotificationBehavior = value; }
        public ActionEvent[] actionEvents { get => m_ActionEvents; set => m_ActionEvents = value; }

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

        public void SwitchCurrentActionMap(string mapNameOrId) => currentActionMap = m_Actions.FindActionMap(mapNameOrId, true);

        private void OnEnable() => Activate();
        private void OnDisable() => Deactivate();

        private void Activate()
        {
            if (m_Actions == null) return;
            scheme = m_DefaultControlScheme;
            foreach (InputActionMap m in m_Actions.actionMaps)
                foreach (InputAction a in m.actions) { a.started += Triggered; a.performed += Triggered; a.canceled += Triggered; }
            currentActionMap = m_Actions.FindActionMap(m_DefaultActionMap ?? "") ?? (m_Actions.actionMaps.Count > 0 ? m_Actions.actionMaps[0] : null);
        }

        private void Deactivate()
        {
            foreach (InputActionMap m in m_Actions?.actionMaps ?? Array.Empty<InputActionMap>())
                foreach (InputAction a in m.actions) { a.started -= Triggered; a.performed -= Triggered; a.canceled -= Triggered; }
            map?.Disable();
            map = null;
            scheme = null;
        }

        private void Triggered(InputAction.CallbackContext context)
        {
            if (m_NotificationBehavior != PlayerNotifications.InvokeUnityEvents) return;
            foreach (ActionEvent e in m_ActionEvents ?? Array.Empty<ActionEvent>())
                if (m_Actions.FindAction(e.actionName) == context.action) e.Invoke(context);
        }
    }
}
