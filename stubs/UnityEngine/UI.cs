// Stand-in for UnityEngine.UI and UnityEngine.EventSystems: plain holders of their data. The host
// gives taps and drags by calling the handlers with a PointerEventData, as the event system would.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> listeners = new List<Action>();
        public void AddListener(Action call) => listeners.Add(call);
        public void Invoke() { foreach (Action a in listeners.ToArray()) a(); }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : MonoBehaviour
    {
        readonly Events.UnityEvent clicked = new Events.UnityEvent();
        public Events.UnityEvent onClick => clicked;
    }

    /// <summary>
    /// Normalized positions are read from and written to content's anchoredPosition over the range by which
    /// content's rect exceeds this object's rect; a drag moves content by the pointer's delta on the enabled axes,
    /// and once it has ended content is brought back within that range.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;
        public bool horizontal = true, vertical = true;
        public Vector2 velocity;
        public float decelerationRate = 0.135f;
        /// <summary>Host-facing: true between OnBeginDrag and OnEndDrag.</summary>
        public bool dragging;

        Rect view => ((RectTransform)transform).rect;

        public float horizontalNormalizedPosition
        {
            get { float range = content.rect.width - view.width; return range <= 0 ? 0 : -content.anchoredPosition.x / range; }
            set => content.anchoredPosition = new Vector2(-value * (content.rect.width - view.width), content.anchoredPosition.y);
        }

        public float verticalNormalizedPosition
        {
            get { float range = content.rect.height - view.height; return range <= 0 ? 0 : 1 - content.anchoredPosition.y / range; }
            set => content.anchoredPosition = new Vector2(content.anchoredPosition.x, (1 - value) * (content.rect.height - view.height));
        }

        void Update()
        {
            if (dragging) return;
            Vector2 p = content.anchoredPosition;
            if (horizontal) p.x = Mathf.Clamp(p.x, -Mathf.Max(0, content.rect.width - view.width), 0);
            if (vertical) p.y = Mathf.Clamp(p.y, 0, Mathf.Max(0, content.rect.height - view.height));
            content.anchoredPosition = p;
        }

        public void OnBeginDrag(PointerEventData eventData) => dragging = true;
        public void OnEndDrag(PointerEventData eventData) => dragging = false;
        public void OnDrag(PointerEventData eventData)
        {
            Vector2 d = eventData.delta;
            content.anchoredPosition += new Vector2(horizontal ? d.x : 0, vertical ? d.y : 0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class EventSystem
    {
        public static EventSystem current = new EventSystem();
        /// <summary>Set by the host: the fingers whose touch lies over a UI element.</summary>
        public readonly HashSet<int> pointersOverUI = new HashSet<int>();
        public bool IsPointerOverGameObject(int pointerId) => pointersOverUI.Contains(pointerId);
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position;
        public Vector2 delta;
        public Camera pressEventCamera;
        public GameObject pointerDrag;
    }

}

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>The screen-space overlay case: the canvas's world space is screen pixels.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return true;
        }
    }
}
