// Stand-in for UnityEngine's Camera (Unity cannot be had here): nothing is rendered; a plain perspective
// projection from its transform, field of view and the screen size converts world, viewport and screen points.
namespace UnityEngine;

public class Camera : Behaviour
{
    public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth;
    public int cullingMask = -1;

    // The first enabled camera tagged MainCamera.
    public static Camera main
    {
        get
        {
            foreach (Camera c in FindObjectsOfType<Camera>())
            {
                if (c.enabled && c.CompareTag("MainCamera")) return c;
            }
            return null;
        }
    }

    public int pixelWidth { get { return Screen.width; } }
    public int pixelHeight { get { return Screen.height; } }
    public float aspect { get { return (float)pixelWidth / pixelHeight; } }
    float TanHalf { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

    // Viewport: x and y 0..1 across the view, z the distance along the camera's forward.
    public Vector3 WorldToViewportPoint(Vector3 position)
    {
        Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
        float h = p.z * TanHalf;
        return h == 0f ? new Vector3(0.5f, 0.5f, 0f) : new Vector3(0.5f + 0.5f * p.x / (h * aspect), 0.5f + 0.5f * p.y / h, p.z);
    }

    public Vector3 ViewportToWorldPoint(Vector3 position)
    {
        float h = position.z * TanHalf;
        Vector3 p = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
        return transform.position + transform.rotation * p;
    }

    public Vector3 WorldToScreenPoint(Vector3 position)
    {
        Vector3 v = WorldToViewportPoint(position);
        return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
    }

    public Vector3 ScreenToWorldPoint(Vector3 position)
    {
        return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
    }

    public Ray ViewportPointToRay(Vector3 position)
    {
        Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
        return new Ray(near, near - transform.position);
    }

    public Ray ScreenPointToRay(Vector3 position)
    {
        return ViewportPointToRay(new Vector3(position.x / pixelWidth, position.y / pixelHeight, 0f));
    }
}
