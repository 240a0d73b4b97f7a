// Stand-in for Unity UI's Canvas, CanvasGroup and RectTransformUtility (Unity cannot be had here): a root
// overlay canvas keeps its RectTransform on the screen (centre, size, scale) as Unity drives it; screen points
// map onto a rectangle's plane along the camera's ray (or straight in, without a camera).
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public sealed class Canvas : Behaviour, IEngineUpdate
    {
        public RenderMode renderMode;
        public int sortingOrder;
        public Camera worldCamera;
        public float scaleFactor = 1f;

        public bool isRootCanvas { get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }

        void IEngineUpdate.EngineUpdate()
        {
            if (renderMode != RenderMode.ScreenSpaceOverlay || !isRootCanvas || !(transform is RectTransform r)) return;
            r.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            r.rotation = Quaternion.identity;
            r.localScale = Vector3.one * scaleFactor;
            r.sizeDelta = new Vector2(Screen.width, Screen.height) / scaleFactor;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
    }

    public sealed class RectTransformUtility
    {
        public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
        {
            return cam != null ? cam.ScreenPointToRay(screenPos) : new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            Ray ray = ScreenPointToRay(cam, screenPoint);
            Vector3 n = rect.rotation * Vector3.back;
            float d = Vector3.Dot(n, ray.direction);
            if (Mathf.Abs(d) < 1e-6f) return false;
            float t = Vector3.Dot(n, rect.position - ray.origin) / d;
            if (t < 0f) return false;
            worldPoint = ray.GetPoint(t);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 w)) return false;
            localPoint = rect.InverseTransformPoint(w);
            return true;
        }

    }
}
