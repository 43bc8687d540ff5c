// Stand-in for the Input System package's InputAction: an action with bindings that the host
// drives (EngineHost.PerformAction, HoldAction, ReleaseAction). While enabled it goes through its
// phases and raises started, performed and canceled to its subscribers; a button is started and
// performed when pressed and canceled when released (Tap and Hold interactions of its first
// binding change that as in Unity).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }

    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    /// <summary>A control path (e.g. "&lt;Keyboard&gt;/e") with the interactions on it (e.g. "Tap").</summary>
    public struct InputBinding
    {
        public string path { get; set; }
        public string interactions { get; set; }

        public InputBinding(string path) { this.path = path; interactions = null; }

        /// <summary>The interactions by name with their parameters, e.g. "tap(duration=0.3)".</summary>
        internal IEnumerable<(string name, float? duration)> Interactions()
        {
            foreach (string part in (interactions ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                int open = part.IndexOf('(');
                string name = open < 0 ? part : part.Substring(0, open).Trim();
                float? duration = null;
                if (open >= 0)
                    foreach (string p in part.Substring(open + 1).TrimEnd(')').Split(','))
                    {
                        string[] kv = p.Split('=');
                        if (kv.Length == 2 && kv[0].Trim().Equals("duration", StringComparison.OrdinalIgnoreCase))
                            duration = float.Parse(kv[1].Trim(), CultureInfo.InvariantCulture);
                    }
                yield return (name, duration);
            }
        }

        /// <summary>"Tap E" for a tap on &lt;Keyboard&gt;/e: interactions, then the control's name.</summary>
        internal string ToDisplayString()
        {
            string control = ControlName(path);
            string prefix = string.Join(" or ", Interactions().Select(i => Nicify(i.name)));
            return prefix.Length == 0 ? control : prefix + " " + control;
        }

        // Controls whose display name is short in Unity (mouse buttons, gamepad buttons).
        private static readonly Dictionary<string, string> shortNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["leftButton"] = "LMB", ["rightButton"] = "RMB", ["middleButton"] = "MMB",
            ["buttonSouth"] = "A", ["buttonEast"] = "B", ["buttonWest"] = "X", ["buttonNorth"] = "Y",
            ["leftShoulder"] = "LB", ["rightShoulder"] = "RB", ["leftTrigger"] = "LT", ["rightTrigger"] = "RT",
            ["leftStickPress"] = "LS", ["rightStickPress"] = "RS",
        };

        /// <summary>The path without its device: "&lt;Keyboard&gt;/leftShift" is "Left Shift".</summary>
        private static string ControlName(string path)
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
        private const float PressPoint = 0.5f, TapTime = 0.2f, HoldTime = 0.4f;
        private readonly List<InputBinding> bindingList;
        private object control;
        private int pressedFrame = -1, releasedFrame = -1, performedFrame = -1;
        private float pressTime;

        public string name { get; }
        public InputActionType type { get; }
        public InputActionMap actionMap { get; internal set; }
        public bool enabled { get; private set; }
        public InputActionPhase phase { get; private set; }

        public event Action<CallbackContext> started, performed, canceled;

        internal InputAction(string name, InputActionType type, IEnumerable<InputBinding> bindings)
        {
            this.name = name;
            this.type = type;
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

        /// <summary>The human-readable key of that binding, with its interactions: "E", "Tap E", "LMB".</summary>
        public string GetBindingDisplayString(int bindingIndex) => bindingList[bindingIndex].ToDisplayString();

        // ---- driven by the host's input (InputUpdate, before the scripts' Update) ----

        private (string name, float duration) Interaction()
        {
            foreach (var (n, d) in bindingList.Count > 0 ? bindingList[0].Interactions() : Enumerable.Empty<(string, float?)>())
            {
                if (n.Equals("tap", StringComparison.OrdinalIgnoreCase)) return ("tap", d ?? TapTime);
                if (n.Equals("hold", StringComparison.OrdinalIgnoreCase)) return ("hold", d ?? HoldTime);
            }
            return (null, 0);
        }

        private static float Actuation(object value) => value switch
        {
            null => 0f,
            bool b => b ? 1f : 0f,
            Vector2 v => v.magnitude,
            Vector3 v => v.magnitude,
            IConvertible c => Math.Abs(Convert.ToSingle(c, CultureInfo.InvariantCulture)),
            _ => 1f,
        };

        /// <summary>The bound control now holds this value (null when released).</summary>
        internal void Feed(object value)
        {
            float was = Actuation(control), now = Actuation(value);
            bool changed = !Equals(control, value);
            control = value;
            if (!enabled || !changed) return;
            bool down = now >= PressPoint && was < PressPoint, up = now < PressPoint && was >= PressPoint;
            if (down) { pressedFrame = Time.frameCount; pressTime = Time.realtimeSinceStartup; }
            if (up) releasedFrame = Time.frameCount;
            switch (type)
            {
                case InputActionType.PassThrough:
                    Raise(InputActionPhase.Performed);
                    break;
                case InputActionType.Value:
                    if (now > 0 && was == 0) Raise(InputActionPhase.Started);
                    if (now > 0) Raise(InputActionPhase.Performed);
                    else if (phase != InputActionPhase.Waiting) Raise(InputActionPhase.Canceled);
                    break;
                default:
                    string interaction = Interaction().name;
                    if (down)
                    {
                        Raise(InputActionPhase.Started);
                        if (interaction == null) Raise(InputActionPhase.Performed);
                        else InputUpdate.Timed(this);
                    }
                    else if (up && interaction == "tap" && phase == InputActionPhase.Started)
                    {
                        Raise(InputActionPhase.Performed);
                        phase = InputActionPhase.Waiting;
                    }
                    else if (up && (phase == InputActionPhase.Started || phase == InputActionPhase.Performed))
                        Raise(InputActionPhase.Canceled);
                    break;
            }
        }

        /// <summary>A tap held too long is canceled; a hold held long enough is performed.
        /// Returns whether the action still waits on time.</summary>
        internal bool Tick()
        {
            if (!enabled || phase != InputActionPhase.Started) return false;
            var (interaction, duration) = Interaction();
            if (Time.realtimeSinceStartup - pressTime + 1e-4f < duration) return true;
            Raise(interaction == "hold" ? InputActionPhase.Performed : InputActionPhase.Canceled);
            return false;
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
