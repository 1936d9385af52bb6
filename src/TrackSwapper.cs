/*
 * Moves a car between the race and pit splines as it enters tagged triggers. A pitSwitch trigger
 * sends the car into the pit about one time in ten after lap 1, and a pitOff trigger returns it to
 * the race spline.
 */
using UnityEngine;
using FluffyUnderware.Curvy.Controllers;

public class TrackSwapper : MonoBehaviour {
	public SplineController cc;
	Car car;
	Game game;
  
  void Start(){
    game = Game.instance; 
    car = transform.parent.GetComponent<Car> ();
    cc = car.GetComponent<SplineController> ();
  }

  void Update(){
  }
  
  public void OnTriggerEnter(Collider trigger){
    switch (trigger.tag) {
    case "pitOff":
        cc.Spline = game.raceSpline;
        car.pitting = false;
    break;
    case "pitSwitch":
        if (Random.value > 0.9f && car.currentLap > 1) {
          cc.Spline = game.pitSpline;
          // The nearest point is found in the pit spline's local space, and its 0 to 1 fraction is
          // turned into a distance along the spline.
          float pitTF = game.pitSpline.GetNearestPointTF (game.pitSpline.transform.InverseTransformPoint (transform.position));
          cc.Position = pitTF * game.pitSpline.Length;
          car.pitting = true;
        } else {
          cc.Spline = game.raceSpline;
          car.pitting = false;
        }
      break;
    case "sector":
	    break;
    }
  }

}
