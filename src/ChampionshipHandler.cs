/*
 * Builds the championship standings list from a database snapshot, with one button per driver
 * created from a prefab under this object. Drivers nested under key "0" of the "ch" child are
 * marked as not in the race. Each button's predicted race points come from the session points
 * table, indexed by its car's position, and are added to its current points. Buttons are then
 * ranked by current points and by predicted total. Position changes call DelayedSort, and Update
 * runs the re-rank once requests have stopped for 0.3 seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using Firebase.Database;

public class ChampionshipHandler : MonoBehaviour
{

    Game game;

    public GameObject champButtonPrefab;
    public List<ChampionshipButton> champBtns;
    public List<ChampionshipData> drivers;

    public int[] sessionPoints;

    /// <summary>
    /// Time of the latest sort request; together with needsSorting it debounces re-ranking.
    /// </summary>
    float lastSortRequestTime;
    bool needsSorting;

    void Update()
    {
        if (needsSorting)
        {
            // Each DelayedSort call restarts the 0.3 s wait, so a burst of position updates leads
            // to a single sort 0.3 s after the last one.
            if (Time.time - lastSortRequestTime > 0.3f)
            {
                needsSorting = false;
                SortbyPredictedTotalPoints();
            }
        }
    }

    public void DelayedSort()
    {
        needsSorting = true;
        lastSortRequestTime = Time.time;
    }

    public void ParseData(DataSnapshot data)
    {
        game = Game.instance;
        if (data.HasChild("ss"))
        {
            // One slot per car plus slot 0, so indexes 0 through numCars fit; a snapshot without
            // this child keeps the previous table.
            sessionPoints = new int[game.comms.leaderboard.numCars + 1];
            foreach (DataSnapshot sessionPoint in data.Child("ss").Children)
            {
                sessionPoints[System.Convert.ToInt32(sessionPoint.Key)] = System.Convert.ToInt32(sessionPoint.Value);
            }
        }

        if (data.HasChild("ch"))
        {

            // Old buttons are destroyed before the lists are replaced, so a new snapshot leaves no
            // stale rows in the layout.
            if (champBtns.Count > 0)
            {
                //cleanup
                foreach (ChampionshipButton champButton in champBtns)
                {
                    Destroy(champButton.gameObject);
                }
            }

            drivers = new List<ChampionshipData>();
            champBtns = new List<ChampionshipButton>();
            foreach (DataSnapshot driver in data.Child("ch").Children)
            {
                // Key "0" groups drivers whose entries sit one level deeper; they get no car link
                // and predict no race points.
                if (driver.Key == "0")
                {
                    foreach (DataSnapshot offdriver in driver.Children)
                    {
                        ParseDriver(offdriver, false);
                    }
                }
                else
                {
                    ParseDriver(driver, true);
                }
            }

            foreach (ChampionshipButton cb in champBtns)
            {
                // Only in-race drivers whose car data has apply_points set and a position above
                // zero earn predicted points.
                if ((cb.inRace) && (cb.car.cd.apply_points) && (cb.car.cd.position > 0))
                {
                    cb.PredictedRacePoints = sessionPoints[cb.car.pos];
                }
                else
                {
                    cb.PredictedRacePoints = 0;
                }
                cb.PredictedTotalPoints = cb.PredictedRacePoints + cb.actualPoints;
            }

            OrderByCurrentChPoints();
            SortbyPredictedTotalPoints();
        }
        game.RegisterChampionship();
    }

    /// <summary>
    /// Rank equals the number of buttons with at least as many points, minus tied buttons whose
    /// code sorts after this one. For example, A(10), B(10) and C(20) give C rank 1, A rank 2 and B
    /// rank 3, so ties are ordered by code.
    /// </summary>
    private void OrderByCurrentChPoints()
    {
        foreach (ChampionshipButton cb1 in champBtns)
        {
            int pos = 0;

            foreach (ChampionshipButton cb2 in champBtns)
            {
                if (cb1.actualPoints <= cb2.actualPoints)
                {
                    pos++;
                }
                if ((cb1.actualPoints == cb2.actualPoints) && (cb1.cd.code.CompareTo(cb2.cd.code) < 0))
                {
                    pos--;
                }
                cb1.chPos = pos;
            }
        }
    }

    /// <summary>
    /// Recomputes predictions from the current car positions, then ranks by predicted total the
    /// same way OrderByCurrentChPoints ranks current points, shows the rank in the button's text
    /// and calls Populate on each button.
    /// </summary>
    public void SortbyPredictedTotalPoints()
    {
        foreach (ChampionshipButton cb in champBtns)
        {
            if ((cb.inRace) && (cb.car.cd.apply_points) && (cb.car.cd.position > 0))
            {
                cb.PredictedRacePoints = sessionPoints[cb.car.pos];
            }
            else
            {
                cb.PredictedRacePoints = 0;
            }
            cb.PredictedTotalPoints = cb.PredictedRacePoints + cb.actualPoints;
        }

        foreach (ChampionshipButton cb1 in champBtns)
        {
            int pos = 0;

            foreach (ChampionshipButton cb2 in champBtns)
            {
                if (cb1.PredictedTotalPoints <= cb2.PredictedTotalPoints)
                {
                    pos++;
                }
                if ((cb1.PredictedTotalPoints == cb2.PredictedTotalPoints) && (cb1.cd.code.CompareTo(cb2.cd.code) < 0))
                {
                    pos--;
                }
                cb1.predChPos = pos;
                cb1.tfPredChampPos.text = pos.ToString();
            }
            cb1.Populate();
        }
    }

    private void ParseDriver(DataSnapshot chData, bool inRace)
    {
        ChampionshipData cd = new ChampionshipData(chData);
        GameObject go = Instantiate(champButtonPrefab);
        ChampionshipButton cb = go.GetComponent<ChampionshipButton>();
        cb.cd = cd;
        cb.transform.SetParent(transform, false);
        cb.inRace = inRace;
        cb.actualPoints = cd.currentPoints;
        drivers.Add(cd);
        champBtns.Add(cb);

        if (inRace)
        {
            // The snapshot key is the one-based car id, so key "3" links to ui.buttons[2] and that
            // button's target car.
            cb.cBtn = game.ui.buttons[System.Convert.ToInt32(chData.Key)-1].GetComponent<CarButton>();
            cb.car = cb.cBtn.targetCar.GetComponent<Car>();
        }
    }
}
