/*
 * Draws a 20-point line graph as UI dots joined by stretched segments, seeded with random values
 * that drift a little every frame. Start fills data and builds the objects once through
 * CreateLine. Update then changes data and calls UpdateLine, which moves the same objects, so
 * CreateLine must run first. Values are scaled between the static GraphView.min.y and
 * GraphView.max.y.
 */
using UnityEngine;
using UnityEngine.UI;

public class SegmentedGraphLine : MonoBehaviour {
  public GameObject lineBase;
  public GameObject circleBase;
  
  public float[] data;
  public GameObject[] dots;
  public GameObject[] lines;

  public Color color;
  public Text tfCode;
  public float gradPos;


  // Use this for initialization
  void Start () {
    data = new float[20];
    for (int i = 0; i < 20; i++) {
      // Values start near 110 and slope down 0.2 per point, so point 10 sits around 108, give or
      // take at most 3.
      data [i] = 110 + (Random.value - Random.value) * 3 - i * 0.2f;
    }
    CreateLine ();
  }

  // Update is called once per frame
  void Update () {
    for (int i = 1; i < data.Length; i++) {
      data [i] += (Random.value - Random.value) * 0.03f;
    }
    // Each point from index 2 to the second-to-last eases very slowly toward the mean of its
    // neighbours, which damps the random walk. Index 1 and the last point only get noise, and
    // index 0 stays fixed.
    for (int i = 2; i < data.Length-1; i++) {
      float targetData = (data [i - 1] + data [i + 1])/2;
      data [i] = Mathf.Lerp (data [i], targetData, 0.0003f);
    }
    
    UpdateLine();
  }

  void CreateLine(){
    dots = new GameObject[data.Length];
    lines = new GameObject[data.Length];
    for (int i = 0; i < data.Length; i++) {
      float x = Mathf.Lerp (0, 1920, (float)i / (float)data.Length);
      // A value equal to GraphView.min.y maps to y 54, one equal to max.y maps to 918, and one
      // halfway between maps to 486. The x spacing uses i/20, so the last of 20 points lands at
      // 1824, not 1920.
      float y = Mathf.Lerp (54, 918, (data[i] - GraphView.min.y) / (GraphView.max.y - GraphView.min.y));
      dots [i] = GameObject.Instantiate (circleBase);
      dots [i].transform.SetParent (transform);
      dots [i].transform.localPosition = new Vector2 (x, y);
      dots [i].GetComponent<Image>().color = color;
    }
    
    for (int i = 0; i < data.Length-1; i++) {
      lines [i] = GameObject.Instantiate (lineBase);
      lines [i].transform.SetParent (transform);
      lines [i].transform.localPosition = dots [i].transform.localPosition;

      float dist = (dots [i].transform.localPosition - dots [i + 1].transform.localPosition).magnitude;
      lines [i].transform.localScale = new Vector3 (1, 1, dist / 100);
      // LookAt turns the segment's z axis toward the next dot, and the z scale of dist/100
      // stretches the segment along that axis.
      lines [i].transform.LookAt (dots [i + 1].transform, Vector3.up);
      
      lines[i].GetComponentInChildren<Image>().color = color;
      // UI draws earlier siblings first, so the segments appear beneath the dots.
      lines [i].transform.SetAsFirstSibling ();
    }
  }

  void UpdateLine(){
    for (int i = 0; i < data.Length; i++) {
      float x = Mathf.Lerp (0, 1920, (float)i / (float)data.Length);
      float y = Mathf.Lerp (54, 918, (data[i] - GraphView.min.y) / (GraphView.max.y - GraphView.min.y));
      dots [i].transform.SetParent (transform);
      dots [i].transform.localPosition = new Vector2 (x, y);
    }
    
    for (int i = 0; i < data.Length-1; i++) {
      lines [i].transform.SetParent (transform);
      lines [i].transform.localPosition = dots [i].transform.localPosition;
      
      float dist = (dots [i].transform.localPosition - dots [i + 1].transform.localPosition).magnitude;
      lines [i].transform.localScale = new Vector3 (1, 1, dist / 100);
      lines [i].transform.LookAt (dots [i + 1].transform, Vector3.up);
    }
  }
}
