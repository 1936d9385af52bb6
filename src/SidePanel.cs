/*
 * Builds one CarSideButton per car in the game's car list, keeps each button's race position in
 * sync every frame, and turns clicks on the panel into a target race position. Init needs rt,
 * which Start sets, and must run again whenever the car count changes, because Update reads cars
 * by the indices of game.cars.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SidePanel : MonoBehaviour,IPointerClickHandler {
  public GameObject hilite;
  public RectTransform rtHilite;
  public RectTransform rt;

  public GameObject carBase;
  public GameObject[] cars;
  Game game;

  public float buttonYSize;

  // Use this for initialization
  void Start () {
    game = Game.instance;
    rtHilite = hilite.GetComponent<RectTransform> ();
    rt = GetComponent<RectTransform> ();
  }

  public void Init(){
    foreach (GameObject go in cars) {
      Destroy (go);
    }
    // Each button gets an equal share of the panel height, and the click handler divides by this
    // same size to find the row.
    buttonYSize = rt.rect.height / game.cars.Count;

    cars = new GameObject[game.cars.Count];
    for (int i = 0; i < game.cars.Count; i++) {
      cars [i] = GameObject.Instantiate (carBase);
      cars [i].transform.SetParent (transform);
      cars [i].transform.localScale = Vector3.one;
      CarSideButton btn = cars [i].GetComponent<CarSideButton> ();
      game.cars [i].sideBtn = btn;
      btn.car = game.cars [i];
      btn.pos = game.cars [i].pos;

      cars [i].GetComponent<RectTransform> ().anchoredPosition = Vector2.up * 1200;
      btn.tfPos.text = btn.pos.ToString ();
      btn.tfCode.text = game.comms.leaderboard.cars [i].code;
    }
  }
  
  // Update is called once per frame
  void Update () {
    if (game.selectedCar != null) {
      rtHilite.anchoredPosition = game.selectedCar.sideBtn.GetComponent<RectTransform> ().anchoredPosition;
    } else {
      // With no car selected, the highlight is moved far off to the left.
      rtHilite.anchoredPosition = new Vector2 (-2000, 0);
    }
    for(int i = 0; i < game.cars.Count; i++) {
      cars [i].GetComponent<CarSideButton>().pos = game.cars [i].pos;
    }
  }

  public void OnPointerClick(PointerEventData d){	
    Vector2 rawPoint;
    RectTransformUtility.ScreenPointToLocalPointInRectangle (GetComponent<RectTransform> (), d.position, d.pressEventCamera, out rawPoint);

    // Rows are counted down from the top and then reversed. With 10 cars and 80-unit rows, a click
    // at local y -100 gives row 1 and therefore position 8. Any result outside 0 to count-1 is
    // ignored.
    int targetPos = Mathf.FloorToInt (-rawPoint.y / buttonYSize);
    targetPos = game.cars.Count - 1 - targetPos;
    if (targetPos >= 0 && game.cars.Count > targetPos) {
      game.SetTargetCarByPosition (targetPos);
    }
  }
}
