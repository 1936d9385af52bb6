/*
 * Shows the leaderboard's race status as text and an icon, and tells the game whether the race is
 * over. All the work happens in Refresh, which nothing in this class calls, so the bar changes
 * only when another component calls it after Start has cached comms.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatusBar : MonoBehaviour {
  
  public Text tfStatus;
  public Image icon;
  public Sprite wait;
  public Sprite green;
  public Sprite yellow;
  public Sprite red;
  public Sprite chequered;
  public CommsHandler comms;
  public Text console;

  void Start () {
    comms = Game.instance.comms;
    console = Game.instance.console;
  }

  public void Refresh(){
    switch (comms.leaderboard.status) {
    case "G": 
      tfStatus.text = "GREEN / " + comms.leaderboard.event_number;
      icon.sprite = green;
      Game.instance.RaceOver (false);
      break;
    case "Y": 
      tfStatus.text = "SAFETY CAR / " + comms.leaderboard.event_number;
      icon.sprite = yellow;
      Game.instance.RaceOver (false);
      break;
    case "R" : 
      tfStatus.text = "RED / " + comms.leaderboard.event_number;
      icon.sprite = red;
      Game.instance.RaceOver (false);
      break;
    case "C": 
      tfStatus.text = "CHEQUERED / " + comms.leaderboard.event_number;
      icon.sprite = chequered;
      Game.instance.RaceOver (false);
      break;
    case "W": 
      tfStatus.text = "WAIT START / " + comms.leaderboard.event_number;
      icon.sprite = wait;
      Game.instance.RaceOver (false);
      break;
    case "E": 
      // Only status E marks the race as over, and its text leaves out the event number.
      tfStatus.text = "RACE OVER";
      icon.sprite = wait;
      Game.instance.RaceOver (true);
      break;
    default:
      // An unknown code shows the raw status text and leaves the previous icon in place.
      tfStatus.text = comms.leaderboard.status;
      Game.instance.RaceOver (false);
      break;
    }
  }
}
