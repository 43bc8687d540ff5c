// Stand-in for UnityEngine.UI: graphics (Image) and controls (Button, Toggle, Slider) that hold
// their values and raise their events as Unity's do; the layout rebuilder.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        private float fill = 1f;
        public Sprite sprite { get; set; }
        /// <summary>Clamped to 0..1, as Unity's.</summary>
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        /// <summary>Raised when the host clicks the button (EngineHost.Click).</summary>
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        private bool on;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        /// <summary>A change raises onValueChanged with the new state.</summary>
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        private float min, max = 1f, current;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        /// <summary>Changing the range clamps the value into it again (and raises the change).</summary>
        public float minValue { get => min; set { min = value; Set(current); } }
        public float maxValue { get => max; set { max = value; Set(current); } }
        public float value { get => current; set => Set(value); }

        private void Set(float input)
        {
            float v = Mathf.Clamp(input, min, max);
            if (current == v) return;
            current = v;
            onValueChanged.Invoke(v);
        }
    }

    public class LayoutRebuilder
    {
        /// <summary>Unity recomputes the sizes of the layout groups under the root at once; the
        /// stand-in has no layout groups, so there is nothing to compute.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
