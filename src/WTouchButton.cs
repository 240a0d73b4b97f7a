using UnityEngine;

public class WTouchButton : MonoBehaviour
{
    public RectTransform rectTransform;

    private bool isDown;
    private bool switched;

    /// <summary>
    /// Returns {touched, phase changed} for touches overlapping the button; a later overlapping
    /// touch overwrites an earlier one's state.
    /// </summary>
    private bool[] HasTouch()
    {
        bool ret = false;
        bool sw = false;
        foreach(Touch touch in Input.touches)
        {
            Rect touchRect = new Rect(touch.position, new Vector2(touch.radius, touch.radius));
            if(WGame.RectTransformToScreenSpace(rectTransform).Overlaps(touchRect))
            {
                if(touch.phase == TouchPhase.Ended)
                {
                    sw = true;
                    ret = false;
                }
                else
                {
                    ret = true;
                    if (touch.phase == TouchPhase.Began)
                        sw = true;
                }
            }
        }
        bool[] toReturn = { ret, sw };
        return toReturn;
    }

    public void Pressed()
    {
        isDown = true;
    }

    public void Released()
    {
        isDown = false;
    }

    /// <summary>
    /// These query touches directly; the isDown field set by Pressed and Released is not read.
    /// </summary>
    public bool IsDown()
    {
        bool[] hasTouch = HasTouch();
        bool isDown = hasTouch[0];
        return isDown;
    }

    public bool WasPressed()
    {
        bool[] hasTouch = HasTouch();
        bool wasPressed = hasTouch[0] && hasTouch[1];
        return wasPressed;
    }

    public bool WasReleased()
    {
        bool[] hasTouch = HasTouch();
        bool wasReleased = ((!hasTouch[0]) && hasTouch[1]);
        return wasReleased;
    }
}
