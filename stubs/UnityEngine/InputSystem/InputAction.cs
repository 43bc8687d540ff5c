// Stand-in for the Input System package's InputAction: an action with bindings that the host
// drives (EngineHost.PerformAction, HoldAction, ReleaseAction). While enabled it goes through its
// phases and raises started, performed and canceled to its subscribers; a button is started and
// performed when pressed and canceled when released.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    /// <summary>A control path (e.g. "&lt;Keyboard&gt;/e").</summary>
    public struct InputBinding
    {
        public string path { get; set; }

        public InputBinding(string path) { this.path = path; }

        // Controls whose display name is short in Unity (mouse buttons, gamepad buttons).
        private static readonly Dictionary<string, string> shortNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["leftButton"] = "LMB", ["rightButton"] = "RMB", ["middleButton"] = "MMB",
            ["buttonSouth"] = "A", ["buttonEast"] = "B", ["buttonWest"] = "X", ["buttonNorth"] = "Y",
            ["leftShoulder"] = "LB", ["rightShoulder"] = "RB", ["leftTrigger"] = "LT", ["rightTrigger"] = "RT",
            ["leftStickPress"] = "LS", ["rightStickPress"] = "RS",
        };

        /// <summary>The path without its device: "&lt;Keyboard&gt;/leftShift" is "Left Shift".</summary>
        internal string ToDisplayString()
        {
            string[] parts = (path ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries).Skip(1)
                .Select(p => p.Trim('{', '}', '#', '(', ')', '<', '>')).ToArray();
            return string.Join(" ", parts.Select(p => shortNames.TryGetValue(p, out string s) ? s : Nicify(p)));
        }

        private static string Nicify(string name)
        {
            var text = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (i > 0 && char.IsUpper(c) && !char.IsUpper(name[i - 1])) text.Append(' ');
                text.Append(text.Length == 0 || text[^1] == ' ' ? char.ToUpperInvariant(c) : c);
            }
            return text.ToString();
        }
    }

    public sealed class InputAction
    {
        private readonly List<InputBinding> bindingList;
        private bool pressed;
        private int pressedFrame = -1, releasedFrame = -1, performedFrame = -1;

        public string name { get; }
        public InputActionMap actionMap { get; internal set; }
        public bool enabled { get; private set; }
        private InputActionPhase phase;

        public event Action<CallbackContext> started, performed, canceled;

        internal InputAction(string name, IEnumerable<InputBinding> bindings)
        {
            this.name = name;
            bindingList = bindings.ToList();
            InputUpdate.Track(this);
        }

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            phase = InputActionPhase.Waiting;
        }

        /// <summary>An action in progress is canceled first, as Unity does.</summary>
        public void Disable()
        {
            if (!enabled) return;
            if (phase == InputActionPhase.Started || phase == InputActionPhase.Performed) Raise(InputActionPhase.Canceled);
            enabled = false;
            phase = InputActionPhase.Disabled;
        }

        public bool WasPressedThisFrame() => enabled && pressedFrame == Time.frameCount;
        public bool WasReleasedThisFrame() => enabled && releasedFrame == Time.frameCount;
        public bool WasPerformedThisFrame() => enabled && performedFrame == Time.frameCount;

        /// <summary>The human-readable key of that binding: "E", "Left Shift", "LMB".</summary>
        public string GetBindingDisplayString(int bindingIndex) => bindingList[bindingIndex].ToDisplayString();

        // ---- driven by the host's input (InputUpdate, before the scripts' Update) ----

        /// <summary>The bound control is now pressed or released.</summary>
        internal void Feed(bool down)
        {
            bool was = pressed;
            pressed = down;
            if (!enabled || was == down) return;
            if (down)
            {
                pressedFrame = Time.frameCount;
                Raise(InputActionPhase.Started);
                Raise(InputActionPhase.Performed);
            }
            else
            {
                releasedFrame = Time.frameCount;
                if (phase == InputActionPhase.Started || phase == InputActionPhase.Performed) Raise(InputActionPhase.Canceled);
            }
        }

        private void Raise(InputActionPhase newPhase)
        {
            phase = newPhase;
            if (newPhase == InputActionPhase.Performed) performedFrame = Time.frameCount;
            Action<CallbackContext> handlers = newPhase switch
            {
                InputActionPhase.Started => started,
                InputActionPhase.Performed => performed,
                _ => canceled,
            };
            var context = new CallbackContext(this, newPhase);
            foreach (Action<CallbackContext> handler in handlers?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                try { handler(context); }
                catch (Exception e) { Engine.Report(e); }
            }
            if (newPhase == InputActionPhase.Canceled) phase = enabled ? InputActionPhase.Waiting : InputActionPhase.Disabled;
        }

        /// <summary>What a started, performed or canceled callback receives.</summary>
        public readonly struct CallbackContext
        {
            public InputAction action { get; }
            public InputActionPhase phase { get; }

            internal CallbackContext(InputAction action, InputActionPhase phase) { this.action = action; this.phase = phase; }

            public bool started => phase == InputActionPhase.Started;
        }
    }
}
