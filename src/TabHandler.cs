using UnityEngine;

public class TabHandler : MonoBehaviour {
  Game game;

  public GameObject[] buttons;
  public GameObject hilite;
  public float snapSpeed = 3;
  public Color hiliteColor;
  public Color normalColor;

  public int selectedTab;
  public float[] panelXTarget;
  public float[] dragThreshholds;
  public int currentTab;

  public Transform sliderHandle;
  public float tabScroll;

  public bool isAnimating = false;
  bool dragging = false;
  bool snapping = false;
  RectTransform rt;
  Vector2 basePos;
  InfoPane ui;

  public ScrollPaneHandler scrollPane;

  // Use this for initialization
  void Start () {
    game = Game.instance;
    ui = game.ui;
    isAnimating = false;
    SetTab (selectedTab);
    rt = GetComponent<RectTransform> ();
    basePos = rt.anchoredPosition;
    selectedTab = 0;
    SetTab (0);
    // Start offset is scaled by screen scale and aspect so it matches the layout at any
    // resolution.
    hilite.transform.position = buttons [0].transform.position + Vector3.up * -49 * Game.instance.screenScale*Game.instance.aspectCorrection;
    tabScroll = 275 * game.screenScale * Game.instance.aspectCorrection;
  }

  public void SetTab(int nextTab) {
    // Only tabs 0 to 3 exist; panelXTarget needs at least four entries.
    nextTab = Mathf.Clamp (nextTab, 0, 3);
    ui.SetScrollXPos(panelXTarget[nextTab]);
    this.selectedTab = nextTab;
  }

  //hPos is our scroll rect's position, used to update tab position, smooth out transitions
  public void ProcessScroll(float hPos){
    int thresholdsPassed = 0;
    //horizontal positions of all the tab thresholds between 0 (leftmost) and 1 (rightmost)
    for (int i = 0; i < dragThreshholds.Length; i++) {
      if (hPos > dragThreshholds [i]) {
        thresholdsPassed++;
        selectedTab = thresholdsPassed / 2;
      }
    }


    if (!ui.dragging) {

      //curve velocity for smoothing
      float velocity = (scrollPane.sr.velocity.x / scrollPane.sr.content.rect.width);
      // An even count means between two tabs' ranges, where the pane should snap; it brakes hard
      // there and coasts freely inside a tab.
      snapping = (thresholdsPassed % 2 == 0);
      if (snapping) {
        scrollPane.sr.decelerationRate = 0.005f;
      } else {
        scrollPane.sr.decelerationRate = 0.9f;
      }

      // Snaps only when slow and past the first pair, so thresholdsPassed - 1 is a valid index.
      if (Mathf.Abs (velocity) < 0.4f && !ui.dragging && snapping && thresholdsPassed > 1) {
        float distLeft = hPos - dragThreshholds [thresholdsPassed - 1];
        float distRight = dragThreshholds [thresholdsPassed] - hPos;
  
          
        // Moves toward the nearer threshold and sets the tab on that side.
        if (distLeft > distRight) {
          scrollPane.sr.horizontalNormalizedPosition = Mathf.Lerp (scrollPane.sr.horizontalNormalizedPosition, dragThreshholds [thresholdsPassed], Time.deltaTime * snapSpeed);
          selectedTab = thresholdsPassed / 2;
        } else {
          scrollPane.sr.horizontalNormalizedPosition = Mathf.Lerp (scrollPane.sr.horizontalNormalizedPosition, dragThreshholds [thresholdsPassed - 1], Time.deltaTime * snapSpeed);
          selectedTab = thresholdsPassed / 2 - 1;
        }
      }
    }

    //figure out which tab is currently closest to the handle, highlight that text
    float minDist = 9999;
    int minDistIndex = 0;
    for(int i = 0; i < buttons.Length; i++){
      float dist = (Mathf.Abs (buttons [i].transform.position.x - sliderHandle.position.x)/200 - 0.1f)*game.screenScale;
      if (dist < minDist) {
        minDist = dist;
        minDistIndex = i;
      }
      buttons [i].GetComponentInChildren<UnityEngine.UI.Text> ().color = normalColor;
    }
    buttons [minDistIndex].GetComponentInChildren<UnityEngine.UI.Text>().color = hiliteColor;

    // Moves the tab strip opposite the scroll, 275 scaled units across the full range.
    transform.position = new Vector3 (-tabScroll * hPos, transform.position.y, transform.position.z);
  } //end ProcessScroll
}
