using UnityEngine;

/// <summary>
/// A key, a named Input button and a touch button read as one; unset parts are skipped.
/// </summary>
[System.Serializable]
public class WButton
{
    public KeyCode key;
    public string button;
    public WTouchButton touch;

    public bool IsDown()
    {
        return (key != KeyCode.None && Input.GetKey(key))
            || (!string.IsNullOrEmpty(button) && Input.GetButton(button))
            || (touch != null && touch.IsDown());
    }

    public bool WasPressed()
    {
        return (key != KeyCode.None && Input.GetKeyDown(key))
            || (!string.IsNullOrEmpty(button) && Input.GetButtonDown(button))
            || (touch != null && touch.WasPressed());
    }

    public bool WasReleased()
    {
        return (key != KeyCode.None && Input.GetKeyUp(key))
            || (!string.IsNullOrEmpty(button) && Input.GetButtonUp(button))
            || (touch != null && touch.WasReleased());
    }
}
