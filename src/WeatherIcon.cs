/*
 * Shows a weather icon picked by index from allIcons, and a temperature with a degree sign
 * appended.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeatherIcon : MonoBehaviour {
  public Sprite[] allIcons;
  public Image icon;
  public Text tfTemp;
  // Use this for initialization
  void Start () {
    icon = GetComponent<Image> ();
  }

  public void UpdateTemp(string temp){
    tfTemp.text = temp + "°";
  }

  public void UpdateIcon(int i){
    // An index past the end of the array is ignored.
    if(i < allIcons.Length)
      icon.sprite = allIcons [i];
  }
}
