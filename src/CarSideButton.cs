/*
 * Mirrors a Car in the side panel. Each frame it copies the car's pos and pitting flag, shows the
 * position, and eases the button to slot (pos - 1) * -ySize. It also slides the pit background to
 * x 0 while pitting, or to -200 otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarSideButton : MonoBehaviour {
	RectTransform rt;
    public RectTransform pittedBG;
	Game game;
	public Text tfPos;
	public Text tfCode;
    public int pos;
    bool pitted;
    float ySize;
    public Car car;
    // Use this for initialization
    void Start () {
        rt = GetComponent<RectTransform>();
        game = Game.instance;
        ySize = game.sidePanel.buttonYSize;
    }
	
	// Update is called once per frame
	void Update () {
        pos = car.pos;
        tfPos.text = pos.ToString();
        pitted = car.pitting;
        int pitPos = pitted ? 0 : -200;
        rt.anchoredPosition = Vector2.Lerp(rt.anchoredPosition, new Vector2(0, (pos-1) * -ySize), Time.deltaTime * 7.5f);
        pittedBG.anchoredPosition = new Vector2(Mathf.Lerp(pittedBG.anchoredPosition.x,pitPos,0.1f), 0);
	}

    public bool Pitted {
        get { return pitted; }
        set { pitted = value; }
    }
}
