/*
 * Builds and scrolls the leaderboard pane. Init creates one button per game car, stacked 80 units
 * apart, binds each to its leaderboard record and scene car, and selects the first. Row scrolling
 * converts between a row index and a vertical offset of 80 units per row. Each frame, Update keeps
 * the titles panel level with the main content's horizontal scroll and picks a tab from the
 * leaderboard's horizontal offset. SetTab then slides every button's driver section to that tab's
 * offset.
 */
using UnityEngine.UI;
using UnityEngine;

public class InfoPane : MonoBehaviour
{
    Game game;

    public GameObject[] buttons;

    public RectTransform scrollContentMain;
    public RectTransform scrollContentLdrBd;
    public RectTransform scrollContentChamp;
    public Image i;
    public GameObject buttonPrefab;
    public Transform carButtons;

    float animSpeed = 4;

    public GameObject selectionHilite;


    public float buttonYsize;


    public RectTransform titlesPanel;
    public RectTransform driverTitlesPanel;

    float titlesY;
    float targetX;

	// Use this for initialization
	void Start ()
    {
        game = Game.instance;
        titlesY = titlesPanel.anchoredPosition.y;
        dragging = false;
        currentTab = 0;
        btnQuit.SetActive(false);
    }

    public void Init()
    {
        // The highlight can be a child of an old button, so it is moved back to the pane before
        // the buttons are destroyed along with their children.
        selectionHilite.transform.SetParent(transform);

        SetScrollTopPos(0);
        foreach (GameObject button in buttons)
        {
            Destroy(button);
        }

        buttons = new GameObject[game.cars.Count];

        // Extends the content downward by 80 units per car so every row fits.
        scrollContentLdrBd.offsetMin = new Vector2(0, -80 * game.cars.Count);

        for (int i = 0; i < game.cars.Count; i++)
        {
            buttons[i] = Instantiate(buttonPrefab);
            Image image = buttons[i].GetComponent<Image>();
            buttons[i].transform.SetParent(carButtons);
            CarButton carButton = buttons[i].GetComponent<CarButton>();
            carButton.transform.GetComponent<RectTransform>().localScale = Vector3.one;
            carButton.Populate(game.comms.leaderboard.cars[i]);
            image.rectTransform.anchoredPosition = new Vector2(0, i * -80);
            carButton.targetCar = game.cars[i].transform;

            game.cars[i].btn = carButton;

        }
        // New buttons take the driver offset of the tab on show.
        SetTab(currentTab);
        game.SetTargetCar(buttons[0].GetComponent<CarButton>());

    }

    public GameObject btnQuit;

    // Update is called once per frame
    void Update()
    {
        titlesPanel.anchoredPosition = new Vector2(scrollContentMain.anchoredPosition.x, titlesY);

        //figure out what offset the 'driver' part of the container is
        int newTab = 0;

        // The tab is the number of the first Length-1 offsets that the scroll distance minus 350
        // passes; with offsets {0, 400, 800} and x = -900, 900 - 350 = 550 passes 0 and 400,
        // giving tab 2.
        for (int i = 0; i < driverTabOffsets.Length-1; i++)
        {
            if (-scrollContentLdrBd.anchoredPosition.x - 350 > driverTabOffsets[i]) newTab++;
        }

        if (newTab != currentTab)
        {
            SetTab(newTab);
        }

    }

    /// <summary>
    /// Negative rows clamp to 0; row 3 sets y to 240.
    /// </summary>
    public void SetScrollTopPos(int pos)
    {
        if (pos < 0) pos = 0;
        scrollContentLdrBd.anchoredPosition = new Vector2(scrollContentLdrBd.anchoredPosition.x, pos * 80);
    }

    /// <summary>
    /// Divides by 80 and truncates, so y 250 returns row 3.
    /// </summary>
    public int GetScrollTopPos()
    {
        return (int)(scrollContentLdrBd.anchoredPosition.y / 80);
    }

    public void SetScrollXPos(float pos)
    {
        scrollContentMain.anchoredPosition = new Vector2(pos, scrollContentMain.anchoredPosition.y);
    }

    public float[] driverTabOffsets;

    public void SetTab(int tab)
    {
        foreach (GameObject go in buttons)
        {
            go.GetComponent<CarButton>().driverRect.anchoredPosition = new Vector2(driverTabOffsets[tab], 0);
        }
        currentTab = tab;
    }

    public bool dragging;
    public int currentTab;

    /// <summary>
    /// The highlight is placed first among the button's children, so it draws behind the button's
    /// other content, at the button's anchored origin.
    /// </summary>
    public void AttachHilight(Transform parentButton)
    {
        selectionHilite.SetActive(true);
        selectionHilite.transform.SetParent(parentButton);
        selectionHilite.transform.SetAsFirstSibling();
        selectionHilite.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

    }

}
