/*
 * Eases a RectTransform between its starting anchored position and that position plus offset,
 * depending on isHidden. Each frame it closes a share of the gap set by Time.deltaTime × speed, so
 * the motion slows as it nears its target.
 */
using UnityEngine;

public class SlideToPos : MonoBehaviour {
  public RectTransform rt;
  public Vector2 basePos;
  public Vector2 offset;
  public bool isHidden = false;
  public float speed;

  // Use this for initialization
  void Start () {
    rt = GetComponent<RectTransform> ();
    basePos = rt.anchoredPosition;
    if (isHidden) {
      rt.anchoredPosition = basePos + offset;
    }
  }
  
  // Update is called once per frame
  void Update () {
    if (isHidden) {
      rt.anchoredPosition = Vector2.Lerp (rt.anchoredPosition, basePos + offset, Time.deltaTime*speed);
    } else {
      rt.anchoredPosition = Vector2.Lerp (rt.anchoredPosition, basePos, Time.deltaTime*speed);
    }
  }
}
