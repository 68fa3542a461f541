// Stand-in for the engine's UI and events (UnityEngine.Events, UnityEngine.UI, Canvas, Sprite), not the engine.
// Nothing is laid out or drawn: the host names the UI object under the pointer, and Engine delivers the clicks.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listeners added at run time; a copied object gets a new, empty event.</summary>
    public abstract class UnityEventBase
    {
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in calls.ToArray()) call(arg0); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Button : Behaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public bool raycastTarget = true;
        public RectTransform rectTransform => transform as RectTransform;
    }
}

namespace UnityEngine
{
    /// <summary>An art asset that is a blank placeholder here: only its name.</summary>
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true;
    }

    public static class RectTransformUtility
    {
        /// <summary>Where the camera's ray through the screen point meets the plane of the rect.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector3 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            Ray ray = cam.ScreenPointToRay(screenPoint);
            worldPoint = Vector3.zero;
            if (!new Plane(rect.rotation * Vector3.back, rect.position).Raycast(ray, out float enter)) return false;
            worldPoint = ray.GetPoint(enter);
            return true;
        }
    }
}
