/*
 * Drives the player's scene through Race and checks what the championship table, status bar, lap
 * counter, weather panel and leaderboard rows show for given timing-table values. Each test builds
 * its own Race on a fresh temporary file, starts the scene, then edits keys and runs the engine
 * for a set time before asserting. Those waits fix how soon a change must appear on screen.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ChampionshipTests
{
    /// <summary>
    /// Lists the table in predicted order as predicted place, code, race points and predicted
    /// total, so one string pins rank, points and sum together.
    /// </summary>
    static string Standings(Race race) => string.Join(" ", race.scene.championship.champBtns.OrderBy(b => b.predChPos)
        .Select(b => $"{b.tfPredChampPos.text}{b.tfCode.text}:{b.tfRacePts.text}/{b.tfPredTtlPts.text}"));

    [Fact]
    public void PredictedStandingsFollowTheRaceAndReachTheRowsAndCars()
    {
        var race = new Race(3);
        var ch = (Dictionary<string, object>)race.pts["ch"];
        // A championship entry nested one level deeper under its own key, for a driver with no car
        // in the race; it must still be read, with 95 points and no race points.
        ch["0"] = new Dictionary<string, object> { ["x"] = new Dictionary<string, object> { ["code"] = "ZZZ", ["no"] = 99, ["pts"] = 95 } };
        ((Dictionary<string, object>)ch["2"])["mcol"] = "#FF8000";
        ((Dictionary<string, object>)ch["2"])["trcol"] = "0000FF";
        race.Start();

        // Race(3) gives AAA, BBB and CCC 90, 80 and 70 points, and positions 1 to 3 are worth 30,
        // 20 and 10, so predicted totals are 120, 100 and 80, with ZZZ's 95 between them.
        Assert.Equal("1AAA:30/120 2BBB:20/100 3ZZZ:0/95 4CCC:10/80", Standings(race));
        ChampionshipButton zzz = race.scene.championship.champBtns.Single(b => b.tfCode.text == "ZZZ");
        ChampionshipButton aaa = race.scene.championship.champBtns.Single(b => b.tfCode.text == "AAA");
        ChampionshipButton ccc = race.scene.championship.champBtns.Single(b => b.tfCode.text == "CCC");
        Assert.Equal((" ", false), (zzz.tfRacePos.text, zzz.carNumberFlag.activeSelf));
        // Current points rank ZZZ 95, AAA 90, BBB 80, CCC 70. The prediction moves ZZZ from 1st to
        // 3rd, a drop of 2 shown by a red arrow turned 180; AAA rises 1 with green at 0; CCC stays
        // 4th with white at 270.
        Assert.Equal(("2", Color.red, 180f), (zzz.tfChampChange.text, zzz.changeArrow.color, zzz.changeArrow.transform.localRotation.eulerAngles.z));
        Assert.Equal(("1", Color.green, 0f), (aaa.tfChampChange.text, aaa.changeArrow.color, aaa.changeArrow.transform.localRotation.eulerAngles.z));
        Assert.Equal(("0", Color.white, 270f), (ccc.tfChampChange.text, ccc.changeArrow.color, ccc.changeArrow.transform.localRotation.eulerAngles.z));

        // Entry 2 is car BBB; its main colour is given with a leading hash and its trim colour
        // without one, and both must parse.
        Color orange = new Color(1, 128 / 255f, 0), blue = new Color(0, 0, 1);
        Car bbb = race.CarOf("BBB");
        Assert.Equal((orange, blue), (bbb.icon.bg.color, bbb.icon.driverBg.color));
        Assert.Equal((orange, blue), (bbb.btn.mainColor[0].color, bbb.btn.trimColor[2].color));

        // Swapping cars 1 and 3 makes AAA third and CCC first. After 0.2 s the table must still
        // show the old prediction, and by 0.5 s the new one, in which all three race drivers reach
        // 100.
        race.Edit(r => { r.Car(1, "pos", 3); r.Car(3, "pos", 1); }, 0.2f);
        Assert.Equal("1AAA:30/120 2BBB:20/100 3ZZZ:0/95 4CCC:10/80", Standings(race));
        Engine.Run(0.3f);
        Assert.Equal("1AAA:10/100 2BBB:20/100 3CCC:30/100 4ZZZ:0/95", Standings(race));
        race.NoErrors();
    }
}

public class SessionInfoTests
{
    [Fact]
    public void StatusBarLapCounterWeatherAndGreenLight()
    {
        var race = new Race(2).Start();
        StatusBar bar = race.game.statusBar;
        SegmentedLapCounter lap = race.game.lapCounter;
        Assert.Equal(("3", "10", "lap plate"), (lap.tfLapNum.text, lap.tfTotalLaps.text, lap.bg.sprite.name));
        // Each status code gives its own text, with event number 7 from the constructor appended,
        // and its own icon; G comes last so the green light can be checked after the loop.
        foreach (var (st, text, icon) in new[] { ("Y", "SAFETY CAR / 7", "yellow"), ("R", "RED / 7", "red"), ("W", "WAIT START / 7", "wait"), ("G", "GREEN / 7", "green") })
        {
            race.Edit(r => r.td["lb_st"] = st, 0.1f);
            Assert.Equal((text, icon), (bar.tfStatus.text, bar.icon.sprite.name));
        }
        Assert.Equal("green light", lap.status.sprite.name);

        // Lap 10 of 10 blanks the lap number and shows the final-lap plate; weather code 3 shows
        // the rain icon, and the temperature gains a degree sign.
        race.Edit(r => { r.td["lb_cl"] = 10; r.td["lb_w_c"] = 3; r.td["lb_w_t"] = "18"; }, 0.1f);
        Assert.Equal(("", "final lap plate"), (lap.tfLapNum.text, lap.bg.sprite.name));
        Assert.Equal(("rain", "18°"), (race.game.weather.icon.sprite.name, race.game.weather.tfTemp.text));
        race.Edit(r => r.td["lb_st"] = "C", 0.1f);
        Assert.Equal(("CHEQUERED / 7", "chequered", "race completed plate"), (bar.tfStatus.text, bar.icon.sprite.name, lap.bg.sprite.name));
        race.NoErrors();
    }

    [Fact]
    public void TimedRaceCountsDownByItself()
    {
        var race = new Race(2).Start();
        SegmentedLapCounter lap = race.game.lapCounter;
        // A remaining time of 125 s replaces the lap count with a timer, and the display keeps
        // counting down with no new data: 2:04 after 1.1 s, then 2:02 after 2 s more.
        race.Edit(r => r.td["lb_rtm"] = 125, 0.1f);
        Assert.Equal(("2:05", "", "timer plate"), (lap.tfTime.text, lap.tfLapNum.text, lap.bg.sprite.name));
        Engine.Run(1.1f);
        Assert.Equal("2:04", lap.tfTime.text);
        Engine.Run(2);
        Assert.Equal("2:02", lap.tfTime.text);
    }

    /// <summary>
    /// Fractions are dropped (45.9 shows 0:45), negatives show 0:00, NaN shows a question mark, and
    /// an hour or more adds an hours field, so 3725 s is 1:02:05.
    /// </summary>
    [Theory]
    [InlineData(float.NaN, "?")]
    [InlineData(-1f, "0:00")]
    [InlineData(45.9f, "0:45")]
    [InlineData(125f, "2:05")]
    [InlineData(3725f, "1:02:05")]
    public void RemainingTimeIsFormatted(float t, string shown)
    {
        var race = new Race(1).Start(0.1f);
        Assert.Equal(shown, race.game.lapCounter.hMMss(t));
    }

    [Fact]
    public void RaceOverShowsQuitAndLeavingItReloadsWithoutDuplicates()
    {
        var race = new Race(3).Start();
        Game game = race.game;
        game.ui.scrollContentLdrBd.anchoredPosition = new Vector2(-1100, 0); // the leaderboard shows its third driver tab
        // Status E ends the race, showing RACE OVER and the quit button.
        race.Edit(r => r.td["lb_st"] = "E", 0.1f);
        Assert.Equal("RACE OVER", game.statusBar.tfStatus.text);
        Assert.True(game.ui.btnQuit.activeSelf);
        Car before = game.cars[0];

        // Going back to green with a changed code reloads the scene. The earlier Car compares
        // equal to null, and the cars, rows, side buttons and championship entries each number
        // three, so none was added twice.
        race.Edit(r => { r.td["lb_st"] = "G"; r.Car(3, "cd", "NEW"); }, 1);
        Assert.False(game.ui.btnQuit.activeSelf);
        Assert.False(game.panelConnecting.activeSelf);
        Assert.True(before == null);
        Assert.Equal(3, game.cars.Count);
        Assert.Equal(3, game.ui.carButtons.childCount);
        // The side panel holds one child besides its car buttons.
        Assert.Equal(3, game.sidePanel.transform.childCount - 1);
        Assert.Equal(3, race.scene.championship.transform.childCount);
        Assert.Equal(new[] { "AAA", "BBB", "NEW" }, race.Rows().Select(r => r.tfCode[0].text));
        // Every reloaded row has its driver area at x 1400, whatever tab the leaderboard was
        // scrolled to before.
        Assert.All(race.Rows(), r => Assert.Equal(1400, r.driverRect.anchoredPosition.x));
        race.NoErrors();
    }
}

public class BestTimeTests
{
    [Fact]
    public void TheHoldersOfTheSessionBestsShowThemInBetterColor()
    {
        var race = new Race(2);
        // Car 1 holds the session best lap and car 2 the best second sector, so each row shows
        // only its own record in green.
        race.td["lb_bstlptmall"] = 60.5;
        race.td["lb_bstsec2all"] = 20.1;
        race.Car(1, "bstlptm", 60.5);
        race.Car(2, "bstlptm", 61);
        race.Car(1, "bstsec2", 20.3);
        race.Car(2, "bstsec2", 20.1);
        race.Start();
        CarButton a = race.CarOf("AAA").btn, b = race.CarOf("BBB").btn;
        Assert.Equal((Color.green, Color.white), (a.tfBestLapTime.color, b.tfBestLapTime.color));
        Assert.Equal((Color.white, Color.green), (a.tfBestS2.color, b.tfBestS2.color));

        // Once car 2 beats the lap record and the session best follows it, the green moves from
        // AAA's best lap to BBB's.
        race.Edit(r => { r.Car(2, "bstlptm", 60.2); r.td["lb_bstlptmall"] = 60.2; });
        Assert.Equal((Color.white, Color.green), (a.tfBestLapTime.color, b.tfBestLapTime.color));
        race.NoErrors();
    }
}
