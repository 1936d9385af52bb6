using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FluffyUnderware.Curvy;

public enum TrackingMode
{
    Timing
}

/// <summary>
/// The app's main behaviour: holds what the scene wires, makes a car per leaderboard car once the
/// timing table loads, and keeps the cars, their buttons and the session display in step.
/// </summary>
public class Game : MonoBehaviour
{
    public static Game instance;

    public CommsHandler comms;
    public InfoPane ui;
    public SidePanel sidePanel;
    public StatusBar statusBar;
    public SegmentedLapCounter lapCounter;
    public WeatherIcon weather;
    public ChartScript chartScript;
    public DragHandle dragHandle;
    public CamMover camMover;
    public GameObject carPrefab;
    public GameObject panelConnecting;
    public Text tfStatus;
    public Text console;
    public Color betterColor;
    public Color worseColor;
    public Color sameColor;
    public bool devMode;
    public TrackingMode trackingMode;

    public TrackInfo trackInfo;
    public CurvySpline raceSpline;
    public CurvySpline pitSpline;
    public List<Car> cars;
    public Car selectedCar;
    public bool commsLoaded;

    /// <summary>The canvas is laid out for 1080x1920 and matched on width.</summary>
    public float screenScale;
    public float aspectCorrection;

    public double estimatedTod;
    public float timeSinceLastPacket;
    double lastTod;
    float lastTodTime;

    void Awake()
    {
        instance = this;
        screenScale = Screen.height / 1920f;
        aspectCorrection = Screen.width / 1080f / screenScale;
    }

    void Start()
    {
        panelConnecting.SetActive(true);
        camMover.SetLoadCamera();
    }

    public void RegisterScene(TrackInfo track)
    {
        trackInfo = track;
        raceSpline = track.raceSpline;
        pitSpline = track.pitSpline;
    }

    /// <summary>
    /// Called once the timing table has loaded: builds a car per leaderboard car, in index order, so
    /// that the buttons made by ui.Init and sidePanel.Init share their indices.
    /// </summary>
    public void RegisterComms()
    {
        foreach (Car old in cars)
        {
            Destroy(old.gameObject);
        }
        cars = new List<Car>();

        LeaderboardData leaderboard = comms.leaderboard;
        for (int i = 0; i < leaderboard.cars.Count; i++)
        {
            Car car = Instantiate(carPrefab).GetComponent<Car>();
            car.cd = leaderboard.cars[i];
            car.cd.car = car;
            car.pos = car.cd.position;
            cars.Add(car);
        }

        if (leaderboard.sectorPositions.Count > 0)
            trackInfo.ParseSectorLengths(leaderboard.sectorPositions);
        if (leaderboard.sectorTimes.Count > 0)
            trackInfo.ParseSectorTimes(leaderboard.sectorTimes);

        ui.Init();
        sidePanel.Init();
        cars.Sort();
        foreach (Car car in cars)
        {
            car.ForceLerpedPosition();
        }
        commsLoaded = true;
        panelConnecting.SetActive(false);
    }

    void Update()
    {
        if (!commsLoaded)
            return;

        timeSinceLastPacket = Time.time - lastTodTime;
        estimatedTod = lastTod + timeSinceLastPacket;

        foreach (Car car in cars)
        {
            car.pos = car.cd.position;
            car.currentLap = car.cd.current_lap;
        }
        cars.Sort();
        for (int i = 0; i < cars.Count; i++)
        {
            cars[i].btn.pos = i;
            if (cars[i].cd.dirtyUI)
            {
                cars[i].btn.Populate(cars[i].cd);
                cars[i].cd.dirtyUI = false;
            }
        }
    }

    /// <summary>A newer time of day restarts the estimate from it.</summary>
    public void RegisterTime(double tod)
    {
        if (tod > lastTod)
        {
            lastTod = tod;
            lastTodTime = Time.time;
            estimatedTod = tod;
        }
    }

    /// <summary>
    /// i is 0 for the lap and 1 to 3 for the sectors: each car's best of that kind shows in
    /// betterColor where it is the session's best.
    /// </summary>
    public void CheckBestTimes(int i)
    {
        LeaderboardData leaderboard = comms.leaderboard;
        foreach (Car car in cars)
        {
            if (car.btn == null)
                continue;
            Text[] fields = { car.btn.tfBestLapTime, car.btn.tfBestS1, car.btn.tfBestS2, car.btn.tfBestS3 };
            float[] best = { car.cd.best_lap_time, car.cd.best_sector_1, car.cd.best_sector_2, car.cd.best_sector_3 };
            float[] sessionBest = { leaderboard.best_lap_time_all, leaderboard.best_sector_1_all, leaderboard.best_sector_2_all, leaderboard.best_sector_3_all };
            fields[i].color = best[i] == sessionBest[i] ? betterColor : sameColor;
        }
    }

    public void ApplyTnxtMulti()
    {
        foreach (Car car in cars)
        {
            car.sectorTTN = car.cd.time_to_next * comms.leaderboard.time_next_multiplier;
        }
    }

    public void UpdateTimer()
    {
        if (comms.leaderboard.remaining_time > 0)
        {
            lapCounter.ShowTimedRace();
            lapCounter.ShowTime(comms.leaderboard.remaining_time);
        }
    }

    public void GreenLight()
    {
        lapCounter.status.sprite = lapCounter.green;
    }

    public void RaceOver(bool over)
    {
        ui.btnQuit.SetActive(over);
    }

    public void RestartComms()
    {
        comms.Shutdown();
        comms.Restart();
    }

    /// <summary>Each in-race driver's colours reach its car and the car's track icon.</summary>
    public void RegisterChampionship()
    {
        foreach (ChampionshipButton cb in comms.championship.champBtns)
        {
            if (!cb.inRace)
                continue;
            cb.car.cd.mainColor = cb.cd.mainCol;
            cb.car.cd.trimColor = cb.cd.trimCol;
            cb.car.icon.bg.color = cb.cd.mainCol;
            cb.car.icon.driverBg.color = cb.cd.trimCol;
        }
    }

    public void SetTargetCar(CarButton btn)
    {
        selectedCar = btn.targetCar.GetComponent<Car>();
        ui.AttachHilight(btn.transform);
        camMover.target.GetComponent<CamTarget>().target = selectedCar.transform;
        camMover.SetChaseCamera();
    }

    /// <summary>row counts the side panel's rows from the bottom; the top row shows position 1.</summary>
    public void SetTargetCarByPosition(int row)
    {
        SetTargetCar(cars[cars.Count - 1 - row].btn);
    }

    public void ScaleCars(float s)
    {
        foreach (Car car in cars)
        {
            car.transform.localScale = Vector3.one * s;
        }
    }

    /// <summary>The 3D view fills the screen above the panel; f is the panel's top as a fraction of the height.</summary>
    public void SetViewRect(float f)
    {
        Camera.main.rect = new Rect(0, f, 1, 1 - f);
    }

    /// <summary>"#RRGGBB" or "RRGGBB" to a colour.</summary>
    public static Color hex2rgb(string hex)
    {
        hex = hex.TrimStart('#');
        int rgb = System.Convert.ToInt32(hex, 16);
        return new Color(((rgb >> 16) & 255) / 255f, ((rgb >> 8) & 255) / 255f, (rgb & 255) / 255f);
    }

    void OnApplicationPause(bool paused)
    {
        chartScript.OnPause(paused);
    }
}
