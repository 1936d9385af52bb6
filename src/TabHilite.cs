/*
 * Moves and stretches a tab highlight to follow a ScrollRect's horizontal normalized position. The
 * offset curve sets the world x, scaled by 1080, screen scale and aspect correction, and the
 * xScale curve sets the width.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabHilite : MonoBehaviour {
  RectTransform rt;
  public AnimationCurve offset;
  public AnimationCurve xScale;
  public ScrollRect scroller;
  public Vector3 basePos;
  public float prevPos;

  void Awake(){
    rt = GetComponent<RectTransform> ();
  }

  // Use this for initialization
  void Start () {
    basePos = transform.position;
    prevPos = scroller.horizontalNormalizedPosition;
  }
	
  // Update is called once per frame
  void Update () {
    prevPos = scroller.horizontalNormalizedPosition;
 
    Vector3 nextPos = new Vector3 (offset.Evaluate (prevPos)*1080*Game.instance.screenScale*Game.instance.aspectCorrection, basePos.y, basePos.z);
    transform.position = nextPos;
    // Keeps the x that was just set but pins local y and z to 0.
    transform.localPosition = new Vector3 (transform.localPosition.x, 0, 0);
    transform.localScale = new Vector3(xScale.Evaluate (prevPos), 1, 1);
  }
}
