// Stand-in for the Input System package's PlayerInput component: while enabled it keeps one action
// map of its actions asset enabled (the default map, else the first) and has a control scheme
// (its default one, until the host switches it: EngineHost.SwitchControlScheme).
using System;

namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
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
            currentActionMap = m_Actions.FindActionMap(m_DefaultActionMap ?? "") ?? (m_Actions.actionMaps.Count > 0 ? m_Actions.actionMaps[0] : null);
        }

        private void Deactivate()
        {
            map?.Disable();
            map = null;
            scheme = null;
        }
    }
}
