// The host's part for the UI stand-in: a user clicking a Button or dragging over a drag handler.
// The event reaches its target only as Unity's event system would let it.
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>Invokes onClick if the button is active, enabled and interactable, and no
        /// CanvasGroup or Canvas above it stops the click. Returns whether it was clicked.</summary>
        public static bool Click(Button button)
        {
            if (!button.isActiveAndEnabled || !button.interactable || !Reached(button, true)) return false;
            try { button.onClick.Invoke(); }
            catch (Exception e) { Engine.Report(e); }
            return true;
        }

        /// <summary>Sends one drag of delta pixels to the handler if it is an active and enabled
        /// component that the pointer can reach. Returns whether it was sent.</summary>
        public static bool Drag(IDragHandler target, Vector2 delta)
        {
            if (target is Behaviour b && (!b.isActiveAndEnabled || !Reached(b, false))) return false;
            try { target.OnDrag(new PointerEventData { delta = delta }); }
            catch (Exception e) { Engine.Report(e); }
            return true;
        }

        /// <summary>Pointer events pass through a group that does not block raycasts and skip a
        /// disabled canvas; a group that is not interactable also disables Selectables.</summary>
        private static bool Reached(Component c, bool selectable)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && (!g.blocksRaycasts || selectable && !g.interactable)) return false;
                foreach (Canvas canvas in t.GetComponents<Canvas>())
                    if (!canvas.enabled) return false;
            }
            return true;
        }
    }
}
