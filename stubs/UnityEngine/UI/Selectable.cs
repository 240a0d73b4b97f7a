// Stand-in for Unity UI's selectables (Selectable, Button, Slider, Dropdown; Unity cannot be had here): values
// with Unity's clamping and change events; a click or submit runs a button's onClick when it is interactable.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

public class Selectable : UIBehaviour
{
    public bool interactable = true;

    // Interactable unless switched off here or by an enclosing CanvasGroup.
    public virtual bool IsInteractable()
    {
        if (!interactable) return false;
        for (Transform t = transform; t != null; t = t.parent)
        {
            foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
            {
                if (g.enabled && !g.interactable) return false;
                // Returns as soon as a group ignores parent groups. Unity first checks every
                // CanvasGroup on that object, so a later non-interactable group there still blocks
                // it.
                if (g.ignoreParentGroups) return true;
            }
        }
        return true;
    }

    public virtual void Select()
    {
        EventSystem es = EventSystem.current;
        if (es != null && !es.alreadySelecting) es.SetSelectedGameObject(gameObject);
    }
}

public class Button : Selectable, IPointerClickHandler, ISubmitHandler
{
    [Serializable]
    public class ButtonClickedEvent : UnityEvent
    {
    }

    public ButtonClickedEvent onClick = new ButtonClickedEvent();

    void Press()
    {
        if (IsActive() && IsInteractable()) onClick.Invoke();
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        // A null eventData counts as a left click here; Unity reads eventData.button without a
        // null check and throws.
        if (eventData == null || eventData.button == PointerEventData.InputButton.Left) Press();
    }

    /// <summary>
    /// Only invokes onClick; Unity's OnSubmit also plays the pressed transition and starts a
    /// coroutine to end it.
    /// </summary>
    public virtual void OnSubmit(BaseEventData eventData) { Press(); }
}

public class Slider : Selectable
{
    [Serializable]
    public class SliderEvent : UnityEvent<float>
    {
    }

    public SliderEvent onValueChanged = new SliderEvent();
    float min, max = 1f, current;
    bool whole;

    public float minValue { get { return min; } set { min = value; Set(current, true); } }
    public float maxValue { get { return max; } set { max = value; Set(current, true); } }
    public bool wholeNumbers { get { return whole; } set { whole = value; Set(current, true); } }
    public float value { get { return whole ? Mathf.Round(current) : current; } set { Set(value, true); } }
    public float normalizedValue { get { return min == max ? 0f : Mathf.InverseLerp(min, max, value); } set { this.value = Mathf.Lerp(min, max, value); } }

    public void SetValueWithoutNotify(float input) { Set(input, false); }

    void Set(float input, bool notify)
    {
        float v = Mathf.Clamp(input, min, max);
        if (whole) v = Mathf.Round(v);
        if (current == v) return;
        current = v;
        if (notify) onValueChanged.Invoke(v);
    }
}

public class Dropdown : Selectable
{
    [Serializable]
    public class OptionData
    {
        public string text;
        public Sprite image;

        public OptionData() { }
        public OptionData(string text) { this.text = text; }
    }

    [Serializable]
    public class DropdownEvent : UnityEvent<int>
    {
    }

    public Text captionText;
    public List<OptionData> options = new List<OptionData>();
    public DropdownEvent onValueChanged = new DropdownEvent();
    int current;

    public int value { get { return current; } set { Set(value, true); } }

    public void SetValueWithoutNotify(int input) { Set(input, false); }

    // As in Unity, nothing changes while there are no options.
    void Set(int input, bool notify)
    {
        if (input == current || options.Count == 0) return;
        current = Mathf.Clamp(input, 0, options.Count - 1);
        RefreshShownValue();
        if (notify) onValueChanged.Invoke(current);
    }

    public void RefreshShownValue()
    {
        if (captionText != null) captionText.text = current < options.Count ? options[current].text : "";
    }

}
