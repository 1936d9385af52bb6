using UnityEngine.EventSystems;

/// <summary>
/// Forwards the horizontal scroll position to the tabs and marks the info pane as dragging while a
/// drag is in progress.
/// </summary>
public class ScrollPaneHandler : UnityEngine.MonoBehaviour, IBeginDragHandler,IEndDragHandler, IDragHandler
{
    public TabHandler tabs;
    public InfoPane ui;

    public UnityEngine.UI.ScrollRect sr;
    public float prevPos;
    bool moved;

    void Start()
    {
        sr = GetComponent<UnityEngine.UI.ScrollRect>();
        prevPos = 0;

    }

    private void Update()
    {
        // prevPos is the last position processed, so ProcessScroll runs on every frame in which the
        // position has moved, and once more on the frame after it stops: the tab strip and its
        // underline only stand at a new position a frame later, and the lit label is read from them.
        if (sr.horizontalNormalizedPosition != prevPos || moved)
        {
            moved = sr.horizontalNormalizedPosition != prevPos;
            tabs.ProcessScroll(prevPos = sr.horizontalNormalizedPosition);
        }

    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        ui.dragging = true;
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        ui.dragging = false;
    }

    /// <summary>
    /// Set again on each drag event as well as at drag start.
    /// </summary>
    public void OnDrag(PointerEventData data)
    {
        ui.dragging = true;
    }
}
