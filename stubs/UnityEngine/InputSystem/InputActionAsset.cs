// Stand-in for the Input System package's InputActionMap, InputActionAsset (what a .inputactions
// file holds: named maps of actions) and InputActionReference (an asset pointing at one action).
// The host builds them (EngineHost.CreateActionMap, CreateInputActions, CreateActionReference).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public sealed class InputActionMap
    {
        private readonly List<InputAction> actionList;

        public string name { get; }
        public InputActionAsset asset { get; internal set; }
        public IReadOnlyList<InputAction> actions => actionList;

        internal InputActionMap(string name, IEnumerable<InputAction> actions)
        {
            this.name = name;
            actionList = actions.ToList();
            foreach (InputAction a in actionList) a.actionMap = this;
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false) =>
            actionList.FirstOrDefault(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase))
            ?? (throwIfNotFound ? throw new ArgumentException($"No action '{actionNameOrId}' in map '{name}'", nameof(actionNameOrId)) : null);

        public void Enable() { foreach (InputAction a in actionList) a.Enable(); }
        public void Disable() { foreach (InputAction a in actionList) a.Disable(); }
    }

    public class InputActionAsset : ScriptableObject
    {
        [NonSerialized] internal List<InputActionMap> maps = new List<InputActionMap>();

        public IReadOnlyList<InputActionMap> actionMaps => maps;

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false) =>
            maps.FirstOrDefault(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase))
            ?? (throwIfNotFound ? throw new ArgumentException($"No action map '{nameOrId}' in '{name}'", nameof(nameOrId)) : null);

        /// <summary>"Map/Action" looks in that map; a plain name in every map, in order.</summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            int slash = actionNameOrId.IndexOf('/');
            InputAction found = slash >= 0
                ? FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1))
                : maps.Select(m => m.FindAction(actionNameOrId)).FirstOrDefault(a => a != null);
            return found ?? (throwIfNotFound ? throw new ArgumentException($"No action '{actionNameOrId}' in '{name}'", nameof(actionNameOrId)) : null);
        }
    }

    public class InputActionReference : ScriptableObject
    {
        [NonSerialized] private InputAction referenced;

        public InputAction action => referenced;

        internal void Set(InputAction target)
        {
            referenced = target;
            name = target.actionMap == null ? target.name : target.actionMap.name + "/" + target.name;
        }
    }
}
