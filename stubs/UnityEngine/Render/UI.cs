// Stand-in for UnityEngine (Unity engine): the UI components (UnityEngine.UI).
// They keep their values; their events really invoke listeners. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual bool raycastTarget { get; set; } = true;
        public virtual Material material { get; set; }
        /// <summary>
        /// Always null in this stub, so an Image reports no texture even with a sprite set, unlike
        /// Unity, which gives a default white texture or the sprite's texture.
        /// </summary>
        public virtual Texture mainTexture => null;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public override Texture mainTexture => texture;
    }

    public class Text : MaskableGraphic
    {
        string content = "";
        public virtual string text { get => content; set => content = value ?? ""; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        public virtual bool IsInteractable() => interactable;
        /// <summary>
        /// Select does nothing in this stub, unlike Unity, which makes this the event system's
        /// current selection.
        /// </summary>
        public virtual void Select() { }
    }

    public class Button : Selectable
    {
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        // Host side: a click, as the UI would deliver it (only when active, enabled and interactable).
        public void Press() { if (isActiveAndEnabled && IsInteractable()) onClick.Invoke(); }

        [Serializable] public class ButtonClickedEvent : UnityEvent { }
    }

    public class Toggle : Selectable
    {
        bool on;
        ToggleGroup toggleGroup;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn { get => on; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        void Set(bool value, bool sendCallback)
        {
            if (on == value) return;
            on = value;
            if (toggleGroup != null)
            {
                toggleGroup.RegisterToggle(this);
                if (on || (!toggleGroup.AnyTogglesOn() && !toggleGroup.allowSwitchOff))
                {
                    on = true;
                    toggleGroup.NotifyToggleOn(this, sendCallback);
                }
            }
            if (sendCallback) onValueChanged.Invoke(on);
        }

        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
    }

    public class ToggleGroup : MonoBehaviour
    {
        [NonSerialized] List<Toggle> toggles;
        List<Toggle> Toggles => toggles ??= new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        public void RegisterToggle(Toggle toggle) { if (!Toggles.Contains(toggle)) Toggles.Add(toggle); }
        public bool AnyTogglesOn() => Toggles.Exists(t => t.isOn);

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (var other in Toggles.ToArray())
            {
                if (ReferenceEquals(other, toggle)) continue;
                if (sendCallback) other.isOn = false; else other.SetIsOnWithoutNotify(false);
            }
        }
    }

    public class Slider : Selectable
    {
        float min, max = 1f, current;
        bool whole;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue { get => min; set { if (min != value) { min = value; Set(current, true); } } }
        /// <summary>
        /// As in Unity, changing a bound re-clamps the current value and can raise onValueChanged,
        /// for example current 0.8 with maxValue set to 0.5 becomes 0.5.
        /// </summary>
        public float maxValue { get => max; set { if (max != value) { max = value; Set(current, true); } } }
        public virtual float value { get => whole ? (float)Math.Round(current) : current; set => Set(value, true); }
        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        protected virtual void Set(float input, bool sendCallback)
        {
            float v = input < min ? min : input > max ? max : input;
            if (whole) v = (float)Math.Round(v);
            if (current == v) return;
            current = v;
            if (sendCallback) onValueChanged.Invoke(v);
        }

        [Serializable] public class SliderEvent : UnityEvent<float> { }
    }

    public class Dropdown : Selectable
    {
        List<OptionData> optionList = new List<OptionData>();

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public List<OptionData> options { get => optionList; set => optionList = value ?? new List<OptionData>(); }

        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }
    }

    public class InputField : Selectable
    {
        string content = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public string text { get => content; set => SetText(value, true); }

        void SetText(string input, bool sendCallback)
        {
            input ??= "";
            if (content == input) return;
            content = input;
            if (sendCallback) onValueChanged.Invoke(content);
        }

        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
    }

    public abstract class LayoutGroup : MonoBehaviour { }
    public class VerticalLayoutGroup : LayoutGroup { }
}
