/*
 * Drives a circular lap display in two modes. Mode 1 lights ring segments in proportion to angle,
 * and mode 2 counts a race clock down once per second. ShowLapNumber and ShowTimedRace switch the
 * mode and swap the background sprite and labels, while ShowTime and hMMss format the clock.
 * Update does nothing until Game.instance.commsLoaded is true.
 */
using UnityEngine;
using UnityEngine.UI;

public class SegmentedLapCounter : MonoBehaviour {
  public int displayedSegs = 0;
  public int numSegs = 60;
  float segAngle;
  public float angle;

  GameObject[] allSegs;
  public GameObject segBase;
  public Image bg;
  public Sprite BGMainTex; //textures for the background plate
  public Sprite BGFinalTex;
  public Sprite BGCompletedTex;
  public Sprite BGTimerTex;
  public Text tfLapNum;
  public Text tfTotalLaps;
  public Text tfTime;
  public Text tfStatus;
  public Image status;
  public Sprite green;
  public Sprite chequered;

  public int displayedLap = 0;
  public int displayedLaps = 0;

  public int mode = 1;

  public float lastTimeUpdateTime;
  public float lastTimeUpdateSecs;

  // Use this for initialization
  void Start () {
    // This is integer division: with the default of 60 segments, each one spans 6 degrees.
    segAngle = 360 / numSegs;
    allSegs = new GameObject[90];
    for (int i = 0; i < numSegs; i++) {
      allSegs[i] = GameObject.Instantiate(segBase);
      allSegs [i].transform.SetParent (transform);
      allSegs[i].transform.localPosition = Vector3.zero;
      allSegs[i].transform.localScale = Vector3.one;
      allSegs[i].transform.Rotate (Vector3.forward * i * -segAngle);
    }
    displayedSegs = 0;
    // Using -999 makes the first ShowLapNumber call redraw unless that call passes -999 itself.
    displayedLap = -999;
  }

  // Update is called once per frame
  void Update () {

    if (Game.instance.commsLoaded) {
      if (mode == 1) { //lap trial counter
        // Repeat folds the angle into the range 0 to 360. An angle of -30 becomes 330, and with
        // 6-degree segments this lights indices 0 to 54, because 55 × 6 is not greater than 330.
        float positiveAngle = Mathf.Repeat (angle, 360);
        segBase.transform.rotation = Quaternion.identity;
        segBase.transform.Rotate (Vector3.forward * -positiveAngle);

        int newSegments = Mathf.Clamp (Mathf.FloorToInt (positiveAngle / segAngle), 1, allSegs.Length - 1);
        // Segments are toggled only when the clamped count changes, not on every frame.
        if (displayedSegs != newSegments) {
          for (int i = 0; i < numSegs; i++) {
            if (positiveAngle > i * segAngle) {
              allSegs [i].SetActive (true);
            } else {
              allSegs [i].SetActive (false);
            }
          }
          displayedSegs = newSegments;
        }
      } else if (mode == 2) { //timed race counter
        if (Game.instance.comms.leaderboard.status == "G" || Game.instance.comms.leaderboard.status == "Y") {
          // Once more than a second has passed since the last update, ShowTime is given one second
          // less. That call resets lastTimeUpdateTime, so the clock ticks down once per second
          // while the status is G or Y.
          if (Time.time - lastTimeUpdateTime > 1) {
            Debug.Log ("TICK");
            ShowTime (lastTimeUpdateSecs - 1);
          }
        }
      }
    }
  }

  public void ShowTimedRace(){
    mode = 2;
    tfLapNum.text = string.Empty;
    tfTotalLaps.text = string.Empty;
    bg.sprite = BGTimerTex;
  }

  public void ShowTime(float t){
    // A repeated value is ignored, so the one-second timer restarts only when the shown time
    // changes.
    if (t != lastTimeUpdateSecs) {
      lastTimeUpdateSecs = t;
      lastTimeUpdateTime = Time.time;
      tfTime.text = hMMss (t);
    }
  }

  public string hMMss(float t){
    if (float.IsNaN (t)) {
      return "?";
    }
    // Examples: 45 gives 0:45, 75 gives 1:15, and 3725 gives 1:02:05 (1 hour, leaving 125 seconds,
    // which is 2 minutes and 5 seconds). Fractions of a second are dropped.
    if (t <= 0) {
      return "0:00";
    } else if (t < 60) {
      return "0:" + ((int)t).ToString ("D2");
    } else if (t < 3600) {
      int m = Mathf.FloorToInt (t / 60);
      int s = (int)(t - m * 60);
      return m.ToString () + ":" + s.ToString ("D2");
    } else {
      int h = Mathf.FloorToInt (t / 3600);
      float tt = t - h * 3600;
      int m = Mathf.FloorToInt (tt / 60);
      int s = (int)(tt - m * 60);
      return h.ToString () + ":" + m.ToString ("D2") + ":" + s.ToString ("D2");
    }
  }

  public void ShowLapNumber(int lap, int laps){
    tfTime.text = string.Empty;
    mode = 1;
    // A total of 0 laps is shown as 1.
    if (laps == 0) {
      laps = 1;
    }
    if (lap != displayedLap || laps != displayedLaps) {
      displayedLap = lap;
      displayedLaps = laps;
      // A chequered status takes priority over the lap display. On the final lap the numbers are
      // blanked and the final-lap plate is shown instead.
      if (Game.instance.comms.leaderboard.status == "C") {
        ShowRaceCompleted ();
      } else if (lap == laps) {
        bg.sprite = BGFinalTex;
        tfLapNum.text = string.Empty;
        tfTotalLaps.text = string.Empty;
      } else {
        bg.sprite = BGMainTex;
        tfLapNum.text = lap.ToString ();
        tfTotalLaps.text = laps.ToString ();
      }
    }
  }

  public void ShowRaceCompleted(){
    bg.sprite = BGCompletedTex;
    tfLapNum.text = string.Empty;
    tfTotalLaps.text = string.Empty;
  }

}
