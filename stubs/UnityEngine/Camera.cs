// Stand-in for the engine's Camera, not the engine: it renders nothing, it only projects between the screen and the world.
// The screen is Screen.width x Screen.height pixels, (0, 0) at the bottom left.
using System.Linq;

namespace UnityEngine
{
    public static class Screen
    {
        public const int width = 800, height = 600;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;

        /// <summary>The enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main =>
            Engine.Live().Where(go => go.CompareTag("MainCamera")).Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        // Half the view's height at distance 1 (perspective) or in world units (orthographic).
        float halfHeight => orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // The screen point's offset from the view's centre, at distance 1 or in world units.
        Vector3 HalfView(Vector3 screen)
        {
            float nx = screen.x / Screen.width * 2f - 1f, ny = screen.y / Screen.height * 2f - 1f;
            return new Vector3(nx * halfHeight * Screen.width / Screen.height, ny * halfHeight, 1f);
        }

        public Ray ScreenPointToRay(Vector3 screen)
        {
            Vector3 h = HalfView(screen);
            if (orthographic)
                return new Ray(transform.position + transform.rotation * new Vector3(h.x, h.y, 0), transform.forward);
            return new Ray(transform.position, transform.rotation * h);
        }

        /// <summary>screen.z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            Vector3 h = HalfView(screen);
            Vector3 local = orthographic ? new Vector3(h.x, h.y, screen.z) : h * screen.z;
            return transform.position + transform.rotation * local;
        }

        /// <summary>z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float halfH = orthographic ? halfHeight : halfHeight * local.z, halfW = halfH * Screen.width / Screen.height;
            return new Vector3((local.x / halfW + 1f) * 0.5f * Screen.width, (local.y / halfH + 1f) * 0.5f * Screen.height, local.z);
        }
    }
}
