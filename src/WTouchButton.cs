/*
 * Reports whether any screen touch overlaps a UI rect, and whether that touch began or ended this
 * frame. Each query scans Input.touches afresh.
 */
using UnityEngine;

public class WTouchButton : MonoBehaviour
{
    public RectTransform rectTransform;

    private bool isDown;
    private bool switched;

    private bool[] HasTouch()
    {
        bool touched = false;
        bool changed = false;
        foreach(Touch touch in Input.touches)
        {
            // The touch rectangle has its corner at the touch point and sides equal to the touch
            // radius.
            Rect touchRect = new Rect(touch.position, new Vector2(touch.radius, touch.radius));
            if(WGame.RectTransformToScreenSpace(rectTransform).Overlaps(touchRect))
            {
                // When several touches overlap the rect, later ones in the list overwrite the
                // touched flag that earlier ones set.
                if(touch.phase == TouchPhase.Ended)
                {
                    changed = true;
                    touched = false;
                }
                else
                {
                    touched = true;
                    if (touch.phase == TouchPhase.Began)
                        changed = true;
                }
            }
        }
        return new bool[] { touched, changed };
    }

    public void Pressed()
    {
        isDown = true;
    }

    public void Released()
    {
        isDown = false;
    }

    public bool IsDown()
    {
        bool[] hasTouch = HasTouch();
        return hasTouch[0];
    }

    public bool WasPressed()
    {
        bool[] hasTouch = HasTouch();
        // Pressed means a touch is on the button and changed this frame, which only a Began phase
        // causes.
        return hasTouch[0] && hasTouch[1];
    }

    public bool WasReleased()
    {
        bool[] hasTouch = HasTouch();
        // Released means the last overlapping touch ended this frame.
        return !hasTouch[0] && hasTouch[1];
    }
}
