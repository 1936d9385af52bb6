/*
 * Cycles the text's starting content through one, two and three trailing dots, changing every half
 * second.
 */
using UnityEngine;
using UnityEngine.UI;

public class DotDotDotText : MonoBehaviour 
{
	int prevDots = 1;
	Text tf;
	string baseText;
	// Use this for initialization
	void Start () 
	{
		tf = GetComponent<Text>();
		prevDots = 1;
		baseText = tf.text;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// For example, Time.time 1.3 gives floor(2.6) % 3 = 2, which means three dots.
		int newVal = Mathf.FloorToInt(Time.time * 2) % 3;
		if (newVal != prevDots) 
		{
			prevDots = newVal;
			string newString = string.Empty;
			for (int i = 0; i < newVal + 1; i++) {
				newString += ".";
			}

			tf.text = baseText + newString;
		}
	}
}
