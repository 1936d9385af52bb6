/*
 * Lets a vertical ScrollRect sit inside a parent ScrollRect. Each drag is classed once, at its
 * start: horizontal drags go to the parent for the rest of the gesture, and vertical ones scroll
 * this list. The choice is copied to every entry in siblings so that nested lists move together.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class NestedScrollview : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
  public ScrollRect parentScrollView;
  public NestedScrollview[] siblings;
  public bool isThrowing;
  public ScrollRect sr;

  void Start () {
    sr = GetComponent<ScrollRect>();
  }
  void Update()
  {
    // Only the lower end is clamped, so scrolling past the bottom is cut off each frame.
    if(sr.verticalNormalizedPosition < 0) {
      sr.verticalNormalizedPosition = 0;
    }
  }

  public void OnBeginDrag(PointerEventData eventData)
  {
    // Squaring drops the sign: a delta of (3, -2) gives 9 against 4, so the drag counts as
    // horizontal. Ties also go to the parent.
    float mag1 = eventData.delta.x*eventData.delta.x;
    float mag2 = eventData.delta.y*eventData.delta.y;

    if( mag1 >= mag2 )
    {
      GetComponent<ScrollRect>().vertical = false;
      isThrowing = true;
      SyncSiblings ();
      eventData.pointerDrag = parentScrollView.gameObject;
      parentScrollView.OnBeginDrag(eventData);
    }
    else
    {
      GetComponent<ScrollRect>().vertical = true;
      isThrowing = false;
      SyncSiblings();
    }
  }

  public void OnEndDrag(PointerEventData eventData)
  {
    // The flag is cleared and pushed to the siblings before the parent hears of the end, but the
    // end still goes to the parent only if this drag had been handed to it.
    bool wasThrowing = isThrowing;
    isThrowing = false;
    SyncSiblings();
    if (wasThrowing) {
      parentScrollView.OnEndDrag (eventData);
    }
  }

  public void OnDrag(PointerEventData eventData)
  {
    if(isThrowing)
    {
      eventData.pointerDrag = parentScrollView.gameObject;
      parentScrollView.OnDrag(eventData);
    }
  }

  private void SyncSiblings(){
    foreach (NestedScrollview s in siblings){
      s.isThrowing = isThrowing;
      s.GetComponent<ScrollRect> ().vertical = GetComponent<ScrollRect> ().vertical;
    }
  }
}
