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

    void Start()
    {
        sr = GetComponent<UnityEngine.UI.ScrollRect>();
        prevPos = 0;

    }

    private void Update()
    {
        // ProcessScroll runs on every frame: the snap between two tabs moves the pane itself, and a
        // tap's tab strip and underline only stand at the new position a frame later.
        tabs.ProcessScroll(sr.horizontalNormalizedPosition);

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
