/*
 * Shows one car's leaderboard row. Populate copies CarData into the row's text fields, formatting
 * times with mSSffff. Update slides the row to y = pos * -80 and, when it jumps places, shows a
 * red or green arrow that fades out after four seconds. Clicking the row passes it to
 * game.SetTargetCar.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarButton : MonoBehaviour
{
	RectTransform rt;
	Game game;
	public Text[] tfPos;
	public Text[] tfCode;
    public Image[] mainColor, trimColor;

    public Image pittingBG;
    public Text[] tfCarNum;
	public Text tfLapNum, tfLapTime, tfBestLap;
	public Text tfGapLead, tfGapNext, tfGapPrev;
	public Text tfPit, tfTyre;
	public Text tfSector1, tfSector2, tfSector3, tfTotalLap;
	public Text tfBestLapTime, tfBestLapNum, tfBestLapTyre;
	public Text tfBestS1, tfBestS2, tfBestS3;
	public float lastPosChangeTime;
	public Transform targetCar;
	public RectTransform driverRect;
	public Color pitColor;
	Button btn;
	public int pos;
	public Image posArrow;
	public int index;
	// Start is called before the first frame update
	void Start()
	{
		rt = GetComponent<RectTransform>();
		game = Game.instance;
		btn = GetComponentInChildren<Button>();
		btn.onClick.AddListener(OnClick);
	}
	public void Populate(CarData data)
	{
		game = Game.instance;

		// Positions of 100 or more show blank. All three copies of each label get the same text.
		if (data.position < 100) {
			string s_pos = data.position.ToString();
			tfPos[2].text = s_pos;
			tfPos[1].text = s_pos;
			tfPos[0].text = s_pos;
			
		}
		else {
			string s_pos = " ";
			tfPos[2].text = s_pos;
			tfPos[1].text = s_pos;
			tfPos[0].text = s_pos;

		}

        string s_code = data.code;
        tfCode[2].text = s_code;
        tfCode[1].text = s_code;
        tfCode[0].text = s_code;

        string s_num = data.car_number;
        tfCarNum[2].text = s_num;
        tfCarNum[1].text = s_num;
        tfCarNum[0].text = s_num;

        tfLapNum.text = data.current_lap.ToString();
		tfLapTime.text = mSSffff(data.last_lap_time);
		tfBestLap.text = mSSffff(data.best_lap_time);

		// A display string wins when it is non-null; otherwise the raw value is shown.
		tfGapLead.text = data.gap_to_lead_display ?? data.gap_to_lead;
		tfGapNext.text = data.gap_to_next_display ?? mSSffff(data.gap_to_next);
		tfGapPrev.text = data.gap_to_previous_display ?? mSSffff(data.gap_to_previous);
		
		tfPit.text = data.number_of_pits;
        // The pit background is transparent when the pit flag is a single space and opaque
        // otherwise.
        if (data.is_in_pitlane == " ") {
            pittingBG.color = new Color(pitColor.r, pitColor.g, pitColor.b, 0f);
        }
        else {
            pittingBG.color = new Color(pitColor.r, pitColor.g, pitColor.b, 1f);
        }
		
		tfTyre.text = data.current_tyre;
		tfSector1.text = mSSffff(data.sector1_time);
		tfSector2.text = mSSffff(data.sector2_time);
		tfSector3.text = mSSffff(data.sector3_time);
		tfTotalLap.text = mSSffff(data.last_lap_time);

		tfBestLapTime.text = mSSffff(data.best_lap_time);
		tfBestLapNum.text = data.best_lap_number.ToString();
		tfBestLapTyre.text = data.best_lap_tyres;
		tfBestS1.text = mSSffff(data.best_sector_1);
		tfBestS2.text = mSSffff(data.best_sector_2);
		tfBestS3.text = mSSffff(data.best_sector_3);
	}
	// Update is called once per frame
	void Update()
	{
		// A row more than 60 px from its 80 px slot has changed position, so the fade timer
		// restarts. A row above its slot is dropping, so its arrow turns down and red; otherwise
		// the arrow is green.
		if(Mathf.Abs(rt.anchoredPosition.y - pos * -80) > 60) {
			lastPosChangeTime = Time.time;
			posArrow.transform.rotation = Quaternion.identity;
			if(rt.anchoredPosition.y > pos * -80) {
				posArrow.transform.Rotate(Vector3.forward * 180);
				posArrow.color = Color.red;
			}
			else {
				posArrow.color = Color.green;
			}
		}

		rt.anchoredPosition = Vector2.Lerp(rt.anchoredPosition, new Vector2(0,pos*-80), Time.deltaTime*7.5f);
		float timeSinceUpdate = Time.time - lastPosChangeTime;
		if (timeSinceUpdate > 4 && timeSinceUpdate < 4.6f) {
			// Alpha 9 - 2t runs from 1 at 4 s to 0 at 4.5 s; for example, 4.25 s gives 0.5.
			float newC = 9 - (timeSinceUpdate * 2);
			posArrow.color = new Color(posArrow.color.r, posArrow.color.g, posArrow.color.b, Mathf.Clamp01(newC));
		}
		else if (timeSinceUpdate > 4.6f) {
			posArrow.color = new Color(posArrow.color.r, posArrow.color.g, posArrow.color.b, 0);
		}
	}
	void OnClick()
	{
		game.SetTargetCar(this);
	}

	public string mSSffff(float t)
	{
		if (float.IsNaN(t))
		{
			return "?";
		}
		// Zero is shown as unset.
		if (t == 0)
		{
			return "---";
		}
		if (t < 60)
		{
			// Under a minute, seconds print with four decimals, so 23.45678 gives "23.4568".
			return t.ToString("N4");
		}

		// Rounded to the shown 0.0001 s first, so a fraction that rounds up carries into the seconds.
		t = Mathf.RoundToInt(t * 10000) / 10000f;
		int minutes = Mathf.FloorToInt(t / 60F);
		int seconds = (int)(t - minutes * 60);
		int fraction = Mathf.RoundToInt((t % 1) * 10000);
		// For example, 83.45678 rounds to 83.4568 and prints "1:23:4568".
		string formattedTime = minutes.ToString() + ":"
									+ seconds.ToString("D2") + ":"
									+ fraction.ToString("D4");

		return formattedTime;
	}

}
