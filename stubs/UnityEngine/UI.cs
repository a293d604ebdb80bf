// Stand-in for the Unity engine: UnityEngine.Events (UnityEvent), UnityEngine.UI (Image, Text, Button, Toggle,
// ToggleGroup, Slider, InputField, Dropdown) and UnityEngine.EventSystems (drag handlers, PointerEventData).
// The widgets hold state only; the player and the tests press them by invoking their events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal List<Delegate> calls = new List<Delegate>();
        public void RemoveAllListeners() => calls.Clear();
    }
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
    }
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in calls.ToArray()) a(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
    public class PointerEventData { }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        Material mat;
        public Color color = Color.white;
        public virtual Material materialForRendering => mat ??= new Material();
    }
    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
        public FontStyle fontStyle;
        public float lineSpacing = 1;
        public bool resizeTextForBestFit;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
    }

    public class Selectable : EventSystems.UIBehaviour { public bool interactable = true; }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;
        bool on;
        // A new value is sent to onValueChanged; turning on switches the others of the group off.
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (on && group) foreach (var t in group.Toggles()) if (t != this && t.isOn) t.isOn = false;
                onValueChanged.Invoke(on);
            }
        }
    }

    public class ToggleGroup : EventSystems.UIBehaviour
    {
        // The group's toggles are the active ones that name it.
        internal IEnumerable<Toggle> Toggles() { foreach (var t in FindObjectsOfType<Toggle>()) if (t.group == this) yield return t; }
        public void SetAllTogglesOff() { foreach (var t in Toggles()) t.isOn = false; }
    }

    public class Slider : Selectable
    {
        float current;
        public float minValue, maxValue = 1;
        /// <summary>
        /// Unlike Unity's Slider, whose value setter also raises onValueChanged and can round to
        /// whole numbers, this stub only clamps between minValue and maxValue and raises no event.
        /// </summary>
        public float value { get => current; set => current = Mathf.Clamp(value, minValue, maxValue); }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        public Text textComponent;
        string content = "";
        // Setting text shows it and does not send onEndEdit (the typist does, when done).
        public string text { get => content; set { content = value ?? ""; if (textComponent) textComponent.text = content; } }
    }

    public class Dropdown : Selectable
    {
        public class DropdownEvent : UnityEvent<int> { }
        public class OptionData { public string text; public OptionData(string text) { this.text = text; } }
        public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options = new List<OptionData>();
        int selected;
        /// <summary>
        /// Unity's Dropdown ignores a set while there are no options, otherwise clamps the new
        /// value to the range of options and refreshes its caption; this stub stores any int as
        /// given, even with no options, and only raises onValueChanged.
        /// </summary>
        public int value { get => selected; set { if (selected == value) return; selected = value; onValueChanged.Invoke(selected); } }
    }
}
