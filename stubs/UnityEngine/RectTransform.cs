// Stand-in for UnityEngine's RectTransform (Unity cannot be had here): a Transform with UI layout values kept;
// anchoredPosition is the local x/y and rect comes from sizeDelta and pivot (no layout pass).
namespace UnityEngine;

public sealed class RectTransform : Transform
{
    public enum Axis
    {
        Horizontal,
        Vertical
    }

    public Vector2 sizeDelta = new Vector2(100f, 100f);
    public Vector2 pivot = new Vector2(0.5f, 0.5f);
    public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
    public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
    public Vector2 offsetMin, offsetMax;

    public Vector2 anchoredPosition
    {
        get { return new Vector2(lp.x, lp.y); }
        set { localPosition = new Vector3(value.x, value.y, lp.z); }
    }

    public Vector3 anchoredPosition3D { get { return lp; } set { localPosition = value; } }
    public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

    public void SetSizeWithCurrentAnchors(Axis axis, float size)
    {
        if (axis == Axis.Horizontal) sizeDelta.x = size;
        else sizeDelta.y = size;
    }

    internal override void CopyFrom(Transform src)
    {
        base.CopyFrom(src);
        if (src is RectTransform r)
        {
            sizeDelta = r.sizeDelta;
            pivot = r.pivot;
            anchorMin = r.anchorMin;
            anchorMax = r.anchorMax;
            offsetMin = r.offsetMin;
            offsetMax = r.offsetMax;
        }
    }
}
