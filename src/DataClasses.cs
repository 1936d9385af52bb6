/*
 * Holds live timing state parsed from database values: race-wide leaderboard fields, per-car
 * records and per-driver championship entries. LeaderboardData splits each key on '_'. Keys
 * starting with "lb" go to its own fields, and numeric prefixes go to the matching CarData, which
 * is created when the car first appears. Many updates call into the game as they arrive, such as
 * best-time checks, status bar refreshes and a delayed championship sort. CarData also merges
 * timing packets and keeps a sequence counter that flags when position data is newer.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Firebase.Database;

[Serializable]
public class CarData
{
    public int id;
    public int best_lap_number;//": 2,
    public float best_lap_time;//": 132.123,
    public string best_lap_tyres;//": "S",
    public float best_sector_1;//": 42.071,
    public float best_sector_2;//": 37.955,
    public float best_sector_3;//": 52.097,
    public Dictionary<int, float> llptm;
    public string car_name;//": "",
    public string car_number;//": "44",
    public string code;
    public int current_lap;//": 3,
    public string current_tyre;//": "S",
    public int current_tyre_laps;//": 3,
    public string driver;
    public string gap_to_lead;//": "14.193",
    public string gap_to_lead_display;//": "16.324",
    public float gap_to_next;
    public Dictionary<int, float> gtlatcl;
    public string gap_to_next_display;//": "3.219",
    public float gap_to_previous;
    public string gap_to_previous_display;//": "2.987",
    public string is_in_pitlane;//": "N",
    public float last_lap_time;//": 0,
    public int last_pass_microsector;
    public string number_of_pits;//": 0,
    public string pitlane_since_tod;//": "0.000",
    public int position;//": 10,
    public float sector1_time;//": 42.071,
    public float sector2_time;//": 37.955,
    public float sector3_time;//": 52.097,
    public float last_pass_time;//": 147.123,
    public float time_to_next;
    public double last_pass_tod;//": 525.527
    /// <summary>
    /// Highest timing sequence number seen; a packet sets dirtyPos only when its seq exceeds this.
    /// </summary>
    public int lastSeq;

    public Color mainColor;
    public Color trimColor;

    public string imgURL;

    /// <summary>
    /// Set on every UpdateData call, whatever the key.
    /// </summary>
    public bool dirtyUI;
    /// <summary>
    /// True only when the latest timing packet carried a seq higher than any before it.
    /// </summary>
    public bool dirtyPos;

    public string status;
    public bool apply_points;

    /// <summary>
    /// Linked scene car; the "cd" and "st" updates refresh it only when it is set.
    /// </summary>
    public Car car;

    public CarData(int ID)
    {
        // LeaderboardData passes the car key minus one as the id; both dictionaries start empty.
        id = ID;
        gtlatcl = new Dictionary<int, float>();
        llptm = new Dictionary<int, float>();
    }

    /// <summary>
    /// Merges a timing packet whose value is a string-keyed dictionary; fields whose keys are
    /// absent keep their values, and unknown keys are ignored.
    /// </summary>
    public void TimingUpdate(string[] args, object v)
    {
        foreach (KeyValuePair<string, object> kvp in ((Dictionary<string, object>)v))
        {
            switch (kvp.Key)
            {
                case "s":
                    last_pass_microsector = Convert.ToInt32(kvp.Value);
                    break;
                case "seq":
                    int val = Convert.ToInt32(kvp.Value);
                    // An equal or older seq clears dirtyPos without moving lastSeq, so a repeated
                    // packet does not count as new position data.
                    if (val > lastSeq)
                    {
                        dirtyPos = true;
                        lastSeq = val;
                    }
                    else
                    {
                        dirtyPos = false;
                    }
                    break;
                case "t":
                    last_pass_time = Convert.ToSingle(kvp.Value);
                    break;
                case "td":
                    last_pass_tod = Convert.ToDouble(kvp.Value);
                    break;
                case "tnxt":
                    time_to_next = Convert.ToSingle(kvp.Value);
                    break;
            }
        }

        // The check runs after the merge, so a car that has never received tnxt, whose field is
        // still 0, also gets the track's sector time for its last microsector.
        if ((time_to_next > 500) || (time_to_next == 0))
        {
            Debug.Log("bad TTN at " + last_pass_tod +": "+ time_to_next + " replaced");
            time_to_next = Game.instance.trackInfo.GetSectorTime(last_pass_microsector);
            Debug.Log(time_to_next);
        }

        // Every packet reports a time of day to the game; when no td key came with it, the
        // previous value is sent again.
        Game.instance.RegisterTime(last_pass_tod);
    }


    /// <summary>
    /// Applies one car field update named by args[1]; for example, key "5_pos" splits into
    /// {"5","pos"}. The switch handles two-part keys, and it logs unknown names.
    /// </summary>
    public void UpdateData(string[] args, object v)
    {
        dirtyUI = true;

        string key = args[1];

        if (args.Length > 2)
        {
            int setIndex = Int32.Parse(args[2]);
        }
        else // there is no SETIndex
        {

            switch (key)
            {
                //TIMING
                case ("u"):
                    TimingUpdate(args, v);
                    break;

                case ("bstlpno"):
                    best_lap_number = Convert.ToInt32(v);
                    break;
                // Best lap and sector updates ask the game to recheck best times for index 0 (lap)
                // or 1 to 3 (sectors).
                case ("bstlptm"):
                    best_lap_time = Convert.ToSingle(v);
                    Game.instance.CheckBestTimes(0);
                    break;
                case ("bstlptyr"):
                    best_lap_tyres = v.ToString();
                    break;
                case ("bstsec1"):
                    best_sector_1 = Convert.ToSingle(v);
                    Game.instance.CheckBestTimes(1);
                    break;
                case ("bstsec2"):
                    best_sector_2 = Convert.ToSingle(v);
                    Game.instance.CheckBestTimes(2);
                    break;
                case ("bstsec3"):
                    best_sector_3 = Convert.ToSingle(v);
                    Game.instance.CheckBestTimes(3);
                    break;


                case ("cd"):
                    code = v.ToString();
                    if (car != null)
                        car.UpdateCarData();
                    break;
                case ("clp"):
                    current_lap = Convert.ToInt32(v);
                    break;
                case ("crtyr"):
                    current_tyre = v.ToString();
                    break;
                case ("crtyrlp"):
                    current_tyre_laps = Convert.ToInt32(v);
                    break;
                case ("drv"):
                    driver = v.ToString();
                    break;
                case ("gtl"):
                    gap_to_lead = v.ToString();
                    break;
                case ("gtld"):
                    gap_to_lead_display = v.ToString();
                    break;
                case ("gtn"):
                    // TryParse sets gap_to_next to 0 when the text is not a number, instead of
                    // throwing as Convert would.
                    float.TryParse(v.ToString(), out gap_to_next);
                    break;
                case ("gtnd"):
                    gap_to_next_display = v.ToString();
                    break;
                case ("gtp"):
                    float.TryParse(v.ToString(), out gap_to_previous);
                    break;
                case ("gtpd"):
                    gap_to_previous_display = v.ToString();
                    break;
                case ("isinpit"):
                    is_in_pitlane = v.ToString();
                    // A plain "N" is stored as a blank, so only other pit flags display.
                    if (is_in_pitlane == "N") is_in_pitlane = " ";
                    break;
                case ("llptm"):
                    last_lap_time = Convert.ToSingle(v);
                    break;
                case ("nam"):
                    car_name = v.ToString();
                    break;
                case ("no"):
                    car_number = v.ToString();
                    break;
                case ("nopt"):
                    number_of_pits = v.ToString();
                    break;
                case ("pitsnctod"):
                    pitlane_since_tod = v.ToString();
                    break;
                // A position change asks the championship list to re-rank after its debounce,
                // rather than sorting on each car's update.
                case ("pos"):
                    position = Convert.ToInt32(v);
                    Game.instance.comms.championship.DelayedSort();
                    break;
                case ("sec1tm"):
                    sector1_time = Convert.ToSingle(v);
                    Game.instance.CheckBestTimes(1);
                    break;
                case ("sec2tm"):
                    sector2_time = Convert.ToSingle(v);
                    Game.instance.CheckBestTimes(2);
                    break;
                case ("sec3tm"):
                    sector3_time = Convert.ToSingle(v);
                    Game.instance.CheckBestTimes(3);
                    break;
                case ("tmnxtpos"):
                    time_to_next = Convert.ToSingle(v);
                    break;
                case ("st"):
                    status = v.ToString();
                    if (car != null)
                        car.UpdateCarData();
                    break;
                case ("apts"):
                    // Any value other than exactly "Y" turns points off.
                    apply_points = (v.ToString() == "Y");
                    break;
                default:
                    Debug.Log("Unhandled Car Key:" + key);
                    break;
            }

        }

    }
}

[Serializable]
public class ChampionshipData
{
    public string code;
    public int carNumber;
    public int currentPoints;

    public Color mainCol = Color.white;
    public Color trimCol = Color.red;
    public Color textCol = Color.black;


    /// <summary>
    /// Reads code, number and points without presence checks. Each colour is optional and keeps its
    /// white, red or black default when its child is missing.
    /// </summary>
    public ChampionshipData(DataSnapshot data)
    {

        code = data.Child("code").Value.ToString();//driver code
        carNumber = System.Convert.ToInt32(data.Child("no").Value);//car number
        currentPoints = System.Convert.ToInt32(data.Child("pts").Value);//current points

        if (data.HasChild("mcol"))
            mainCol = Game.hex2rgb(data.Child("mcol").Value.ToString());

        if (data.HasChild("trcol"))
            trimCol = Game.hex2rgb(data.Child("trcol").Value.ToString());

        if (data.HasChild("txcol"))
            textCol = Game.hex2rgb(data.Child("txcol").Value.ToString());
    }
}

[Serializable]
public class LeaderboardData
{
    public float best_lap_time_all;
    public float best_sector_1_all;
    public float best_sector_2_all;
    public float best_sector_3_all;
    public Dictionary<int, CarData> cars;
    public int current_lap;
    public string event_code;
    public int event_date;
    public float event_start;
    public double event_start_tod;
    public int remaining_laps;
    public float secs;
    public long seq;
    public string series_code;
    public string event_number;
    public string status;
    public string title;
    public string type;
    public double tod;
    public int total_laps;

    public int track_index;

    /// <summary>
    /// Count of distinct cars seen, refreshed when a new car id arrives; ChampionshipHandler sizes
    /// its session points table from it.
    /// </summary>
    public int numCars;
    public Dictionary<string, float> sectorPositions;
    public Dictionary<string, float> sectorTimes;

    /// <summary>
    /// The first CarData created; later cars never replace it.
    /// </summary>
    public CarData egCar;

    /// <summary>
    /// Starts at 1, and a received 0 is turned back into 1.
    /// </summary>
    public float time_next_multiplier;

    public float remaining_time;

    CommsHandler comms;
    Game game;

    /// <summary>
    /// Registers itself on the comms handler before parsing, so calls made during parsing can reach
    /// this instance through comms. Each entry is routed by the key part before the first '_'. For
    /// example, "lb_cl" goes to ParseLBPair with args[1] "cl", and "7_pos" goes to car 6. A
    /// non-numeric or zero prefix is only logged.
    /// </summary>
    public LeaderboardData(DataSnapshot data, CommsHandler ch)
    {
        comms = ch;
        comms.leaderboard = this;
        game = Game.instance;

        time_next_multiplier = 1;
        sectorPositions = new Dictionary<string, float>();
        sectorTimes = new Dictionary<string, float>();

        cars = new Dictionary<int, CarData>();
        status = string.Empty;

        foreach (KeyValuePair<string, object> kvp in ((Dictionary<string, object>)data.Value))
        {

            string[] args = kvp.Key.Split('_');
            switch (args[0])
            {
                case ("lb"):
                    ParseLBPair(args, kvp.Value);
                    break;
                default:
                    int.TryParse(args[0], out int carID);
                    if (carID > 0)
                    {
                        ParseCarPair(args, kvp.Value);
                    }
                    else
                    {
                        Debug.Log("unsupported header:" + args[0]);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Applies one race-wide field named by args[1]; many keys also call the game right away, so
    /// the UI reacts to each value as it arrives.
    /// </summary>
    private void ParseLBPair(string[] args, object v)
    {
        switch (args[1])
        {
            case ("bstlptmall"):
                best_lap_time_all = Convert.ToSingle(v);
                game.CheckBestTimes(0);
                break;
            case ("bstsec1all"):
                best_sector_1_all = Convert.ToSingle(v);
                game.CheckBestTimes(1);
                break;
            case ("bstsec2all"):
                best_sector_2_all = Convert.ToSingle(v);
                game.CheckBestTimes(2);
                break;
            case ("bstsec3all"):
                best_sector_3_all = Convert.ToSingle(v);
                game.CheckBestTimes(3);
                break;
            // The lap counter uses total_laps as currently stored, so the total shown depends on
            // whether the ttlp key arrived earlier.
            case ("cl"):
                current_lap = Convert.ToInt32(v);
                game.lapCounter.ShowLapNumber(current_lap, total_laps);
                break;
            case ("evcd"):
                event_code = v.ToString();
                // An event code starting with R or r counts as a race and shows the chart button;
                // any other code, or an empty one, hides it.
                if (!string.IsNullOrEmpty(event_code))
                {
                    switch (event_code[0])
                    {
                        case 'R':
                        case 'r':
                            isRace = true;
                            game.chartScript.ChartButtonVisibility(true);
                            break;
                        default:
                            isRace = false;
                            game.chartScript.ChartButtonVisibility(false);
                            break;
                    }
                }
                else
                {
                    isRace = false;
                    game.chartScript.ChartButtonVisibility(false);
                }
                break;
            case ("evno"):
                event_number = v.ToString();
                game.statusBar.Refresh();
                break;
            case ("srcd"):
                series_code = v.ToString();
                break;
            case ("rl"):
                remaining_laps = Convert.ToInt32(v);
                break;
            case ("st"):
                // The previous status drives transitions: W to G fires the green light, leaving E
                // restarts comms, and entering C shows race completed once rather than on every
                // repeated C.
                string oldstatus = status;
                status = v.ToString();
                game.statusBar.Refresh();
                if (oldstatus == "W")
                {
                    if (status == "G")
                    {
                        game.GreenLight();
                    }
                }

                if(oldstatus == "E")
                {
                    if(status !="E")
                    {
                        Debug.Log("Race End");
                        game.RestartComms();
                    }
                }

                if (status == "C")
                {
                    if (oldstatus != "C")
                    {
                        Debug.Log("Show Race Completed");
                        game.lapCounter.ShowRaceCompleted();
                    }
                }

                break;
            case ("nam"):
                title = v.ToString();
                break;
            case ("ttlp"):
                total_laps = Convert.ToInt32(v);
                break;
            case ("trkcd"):
                track_index = Convert.ToInt32(v);
                break;
            case ("typ"):
                type = v.ToString();
                break;
            case ("tod"):
                tod = Convert.ToDouble(v);
                break;
            case ("secs"):
                secs = Convert.ToSingle(v);
                break;
            case ("seq"):
                seq = Convert.ToInt64(v);
                break;
            case ("evtstpclk"):
                break;
            case ("evtstpclksec"):
                break;
            case ("evdt"):
                event_date = Convert.ToInt32(v);
                break;
            case ("evstrt"):
                event_start = Convert.ToSingle(v);
                break;
            case ("evtstrttod"):
                event_start_tod = Convert.ToDouble(v);
                break;
            // Sector default times are keyed by args[3], the fourth '_'-separated part of the key;
            // a repeated key overwrites the stored time.
            case ("tmdflt"):
                float float_val = Convert.ToSingle(v);
                if (sectorTimes.ContainsKey(args[3]))
                {
                    sectorTimes[args[3]] = float_val;
                }
                else
                {
                    sectorTimes.Add(args[3], float_val);
                }
                break;
            // Keyed by args[2]; as with tmdflt, the latest value for a key wins.
            case ("ln"):
                float val = Convert.ToSingle(v);
                if (sectorPositions.ContainsKey(args[2]))
                {
                    sectorPositions[args[2]] = val;
                }
                else
                {
                    sectorPositions.Add(args[2], val);
                }
                break;
            // A zero multiplier is stored as 1, so the game never applies 0.
            case ("tnxtm"):
                time_next_multiplier = Convert.ToSingle(v);
                if (time_next_multiplier == 0)
                {
                    time_next_multiplier = 1;
                }
                game.ApplyTnxtMulti();
                break;
            // args[2] picks the action: "c" updates the icon from an integer, and "t" passes the
            // temperature text. Any other value does nothing.
            case ("w"):

                if (args[2] == "c")
                    game.weather.UpdateIcon(Convert.ToInt32(v));
                else if (args[2] == "t")
                    game.weather.UpdateTemp(v.ToString());

                break;
            case ("rtm"):
                remaining_time = Convert.ToSingle(v);
                game.UpdateTimer();
                break;
            default:
                Debug.Log("Unhandled LB Key: " + args[1]);
                break;
        }
    }

    /// <summary>
    /// Set only by the evcd key and stays false until an event code arrives.
    /// </summary>
    public bool isRace;

    /// <summary>
    /// Applies one changed child: keys starting with "lb" go to ParseLBPair and any other key goes
    /// to ParseCarPair, whose int.Parse needs a numeric prefix.
    /// </summary>
    public void UpdateData(DataSnapshot data)
    {
        string[] args = data.Key.Split('_');

        if (args[0] == "lb")
        {
            ParseLBPair(args, data.Value);
        }
        else
        {
            ParseCarPair(args, data.Value);
        }
    }

    private void ParseCarPair(string[] args, object v)
    {
        // Car keys are one-based and cars is zero-based, so prefix "1" maps to cars[0], the index
        // InfoPane uses for the first button.
        int carID = (int.Parse(args[0]) - 1);
        // A car is created on its first key, so cars fill in as their fields arrive, and numCars
        // counts distinct ids rather than the highest id.
        if (!cars.ContainsKey(carID))
        {

            CarData carToAdd = new CarData(carID);
            cars.Add(carID, carToAdd);
            numCars = cars.Count;
            if (egCar == null)
                egCar = cars[carID];
        }
        cars[carID].UpdateData(args, v);
    }
}
