// The host's part of the Input System stand-in: what a .inputactions asset, the scene file and the
// player's devices would do. Actions, maps, assets and references are built here; a press, hold
// or release is queued for the next frame and fed to its action before the scripts' Update.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>A button action, bound to these control paths (e.g. "&lt;Keyboard&gt;/e", "&lt;Gamepad&gt;/buttonSouth").</summary>
        public static InputAction CreateAction(string name, params string[] bindingPaths) =>
            new InputAction(name, bindingPaths.Select(p => new InputBinding(p)));

        public static InputActionMap CreateActionMap(string name, params InputAction[] actions) => new InputActionMap(name, actions);

        /// <summary>A .inputactions asset holding these maps.</summary>
        public static InputActionAsset CreateInputActions(string name, params InputActionMap[] maps)
        {
            var asset = ScriptableObject.CreateInstance<InputActionAsset>();
            asset.name = name;
            foreach (InputActionMap m in maps) { m.asset = asset; asset.maps.Add(m); }
            return asset;
        }

        /// <summary>The reference asset that a serialized InputActionReference field points at.</summary>
        public static InputActionReference CreateActionReference(InputAction action)
        {
            var reference = ScriptableObject.CreateInstance<InputActionReference>();
            reference.Set(action);
            return reference;
        }

        /// <summary>An action the host built, by name or "Map/Action" (the first one built wins), or null.</summary>
        public static InputAction FindAction(string nameOrPath) => InputUpdate.Find(nameOrPath);

        /// <summary>Pressed in the next frame and released in the one after.</summary>
        public static void PerformAction(InputAction action)
        {
            InputUpdate.Queue(action, true, 1);
            InputUpdate.Queue(action, false, 2);
        }
        public static void PerformAction(string nameOrPath) => PerformAction(FindAction(nameOrPath));

        /// <summary>Pressed from the next frame on, until released.</summary>
        public static void HoldAction(InputAction action) => InputUpdate.Queue(action, true, 1);
        public static void HoldAction(string nameOrPath) => HoldAction(FindAction(nameOrPath));

        /// <summary>Released in the next frame.</summary>
        public static void ReleaseAction(InputAction action) => InputUpdate.Queue(action, false, 1);
        public static void ReleaseAction(string nameOrPath) => ReleaseAction(FindAction(nameOrPath));

        /// <summary>The player now uses this control scheme (e.g. "Gamepad"), as when its device is used.</summary>
        public static void SwitchControlScheme(PlayerInput player, string scheme) => player.scheme = scheme;
    }
}

namespace UnityEngine.InputSystem
{
    /// <summary>The stand-in's input update: queued host input fed to actions at the start of each
    /// frame.</summary>
    internal static class InputUpdate
    {
        private static readonly List<InputAction> created = new List<InputAction>();
        private static readonly List<(InputAction action, bool pressed, int frame)> queue = new List<(InputAction, bool, int)>();

        static InputUpdate()
        {
            Engine.FrameStarting += Step;
            Engine.Resetting += () => { created.Clear(); queue.Clear(); };
        }

        internal static void Track(InputAction action) => created.Add(action);
        internal static void Queue(InputAction action, bool pressed, int framesAhead) =>
            queue.Add((action ?? throw new ArgumentNullException(nameof(action)), pressed, Time.frameCount + framesAhead));

        internal static InputAction Find(string nameOrPath)
        {
            int slash = nameOrPath.IndexOf('/');
            string map = slash < 0 ? null : nameOrPath.Substring(0, slash), name = nameOrPath.Substring(slash + 1);
            return created.FirstOrDefault(a => string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase)
                && (map == null || string.Equals(a.actionMap?.name, map, StringComparison.OrdinalIgnoreCase)));
        }

        private static void Step()
        {
            foreach (var entry in queue.Where(q => q.frame <= Time.frameCount).ToList())
            {
                queue.Remove(entry);
                entry.action.Feed(entry.pressed);
            }
        }
    }
}
