/*
 * Shows one row of a predicted championship table. Populate adds the predicted race points to the
 * current points from cd, writes points, code and places into the texts, and colors and turns an
 * arrow by comparing chPos with predChPos. When inRace is set, it also copies the car number, race
 * place and colors to and from the linked CarButton. Each frame, Update slides the row toward the
 * slot for predChPos.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChampionshipButton : MonoBehaviour
{

    Game game;
    public int actualPoints;
    public int PredictedRacePoints;
    public int PredictedTotalPoints;
    public int chPos;
    public int predChPos;
    public int carNum;
    public bool inRace;

    public Text tfCode;
    public Text tfCarNum;
    public Text tfRacePos;
    public Text tfRacePts;
    public Text tfPredChampPos;
    public Text tfChampChange;
    public Text tfPredTtlPts;
    public Image changeArrow;

    public ChampionshipData cd;
    public CarButton cBtn;
    public Car car;
    public GameObject carNumberFlag;


    public Image colorMain;
    public Image colorTrim;
    public RectTransform rt;

    void Awake()
    {
        game = Game.instance;
        rt = GetComponent<RectTransform>();

    }

    void Update()
    {
        // Eases toward y = (predChPos - 1) * -80, so place 1 sits at 0 and place 3 at -160; the
        // factor scales with frame time.
        rt.anchoredPosition = Vector2.Lerp(rt.anchoredPosition, new Vector2(0f, (predChPos - 1) * -80), Time.deltaTime * 7.5f);

    }

    public void Populate()
    {

        actualPoints = cd.currentPoints;

        if (inRace)
        {
            carNumberFlag.SetActive(true);
            tfCarNum.text = cd.carNumber.ToString();
            // Takes the race place from the first of the CarButton's position texts, so cBtn must
            // be set when inRace is true.
            tfRacePos.text = cBtn.tfPos[0].text;
            // A chained assignment gives this row and all three CarButton images the same color.
            colorMain.color = cBtn.mainColor[0].color = cBtn.mainColor[1].color = cBtn.mainColor[2].color = cd.mainCol;
            colorTrim.color = cBtn.trimColor[0].color = cBtn.trimColor[1].color = cBtn.trimColor[2].color = cd.trimCol;
            tfCarNum.color = cBtn.tfCarNum[0].color = cBtn.tfCarNum[1].color = cBtn.tfCarNum[2].color = cd.textCol;

        }
        else
        {
            carNumberFlag.SetActive(false);
            tfRacePos.text = " ";
        }

        PredictedTotalPoints = actualPoints + PredictedRacePoints;

        tfPredTtlPts.text = PredictedTotalPoints.ToString();
        tfRacePts.text = PredictedRacePoints.ToString();
        tfPredChampPos.text = predChPos.ToString();
        // Shows only the size of the move, e.g. chPos 5 and predChPos 2 show 3; the arrow shows
        // its direction.
        tfChampChange.text = Mathf.Abs(chPos - predChPos).ToString();
        tfCode.text = cd.code;



        //arrow stuff

        if (predChPos < chPos)
        {
            // A lower place number is better, so the arrow keeps rotation 0.
            tfChampChange.color = game.betterColor;
            changeArrow.color = game.betterColor;
            changeArrow.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

        }
        else if(predChPos > chPos){
            
            tfChampChange.color = game.worseColor;
            changeArrow.color = game.worseColor;
            changeArrow.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);

        }
        else if (predChPos == chPos)
        {
            // An unchanged place turns the arrow to 270 degrees.
            changeArrow.transform.localRotation = Quaternion.Euler(0f, 0f, 270f);
            changeArrow.color = game.sameColor;
            tfChampChange.color = game.sameColor;

        }
    }
}
