// The start: builds the scene on a database file, runs the loop in real time and prints the
// screen as text once a second. Arguments: the database file, and how many seconds to run
// (default: until stopped).
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using FluffyUnderware.Curvy.Controllers;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: Player <database.json> [seconds]");
            return 2;
        }
        // Both the current and the default thread culture become invariant before the seconds
        // argument is parsed on the next line, so "1.5" means one and a half seconds on any
        // machine locale, and the F0 and F formats below print with a dot.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Without a second argument the run length is -1; a second argument that is not a number
        // makes float.Parse throw FormatException before anything is built.
        float seconds = args.Length > 1 ? float.Parse(args[1]) : -1;
        Scene scene = Scene.Build(args[0]);
        // The callback reads scene.game again on every call, so each print shows the widgets as
        // they are at that moment.
        Engine.RunRealTime(seconds, () => Console.Write(ScreenText(scene.game)));
        return 0;
    }

    /// <summary>What the screen shows, as text.</summary>
    public static string ScreenText(Game game)
    {
        // Everything printed comes from the texts, sprites and active flags of the UI components,
        // not from the timing data, so the output matches what the screen widgets hold.
        var o = new StringBuilder();
        SegmentedLapCounter lap = game.lapCounter;
        o.AppendLine($"==== {Time.time:F0}s ====");
        // The connecting message appears only while its panel is active in the hierarchy.
        if (game.panelConnecting.activeInHierarchy)
            o.AppendLine(game.panelConnecting.GetComponentInChildren<UnityEngine.UI.Text>().text);
        o.AppendLine($"status: {game.statusBar.tfStatus.text} [{game.statusBar.icon.sprite}]   light: {lap.status.sprite}");
        o.AppendLine($"lap counter: [{lap.bg.sprite}] {lap.tfLapNum.text}/{lap.tfTotalLaps.text} {lap.tfTime.text}");
        o.AppendLine($"weather: [{game.weather.icon.sprite}] {game.weather.tfTemp.text}");
        if (game.ui.btnQuit.activeSelf) o.AppendLine("[RACE OVER: quit]");
        if (game.chartScript.chartButton.activeSelf) o.AppendLine("[race chart]");
        o.AppendLine("leaderboard:");
        // Null entries are skipped, and rows are sorted by pos, which Game.Update sets to each
        // car's index after sorting the cars. Only the first Text of each three-text field is
        // printed, and a row gets IN PIT when the pitting background's alpha is above zero.
        foreach (CarButton b in game.ui.buttons.Where(b => b != null).Select(b => b.GetComponent<CarButton>()).OrderBy(b => b.pos))
            o.AppendLine($"  {b.tfPos[0].text,3} {b.tfCode[0].text,-4} #{b.tfCarNum[0].text,-3} lap {b.tfLapNum.text,-3} gap {b.tfGapLead.text,-8} last {b.tfLapTime.text,-10} best {b.tfBestLap.text,-10} pits {b.tfPit.text} tyre {b.tfTyre.text}{(b.pittingBG.color.a > 0 ? "  IN PIT" : "")}");
        o.AppendLine("championship:");
        // Null buttons are skipped, and rows are ordered by predicted championship position.
        foreach (ChampionshipButton c in game.comms.championship.champBtns.Where(c => c != null).OrderBy(c => c.predChPos))
            o.AppendLine($"  {c.tfPredChampPos.text,3} {c.tfCode.text,-4} race {c.tfRacePos.text,-3} +{c.tfRacePts.text,-3} total {c.tfPredTtlPts.text,-4} change {c.tfChampChange.text}");
        o.AppendLine("track:");
        foreach (Car car in game.cars)
        {
            SplineController sc = car.controller;
            // A stopped car prints as hidden. Otherwise it is in the pit lane when its controller
            // runs on the game's pit spline, and its distance is the controller's metres, which
            // wrap on the closed race loop.
            string where = car.stopped ? "hidden" : $"{(sc.Spline == game.pitSpline ? "pit lane" : "race")} {sc.AbsolutePosition:F0} m";
            o.AppendLine($"  P{car.pos} {car.cd.code,-4} {where}");
        }
        // selectedCar stays null until SetTargetCar picks a car from a leaderboard button.
        o.AppendLine($"selected: {(game.selectedCar != null ? game.selectedCar.cd.code : "none")}");
        return o.ToString();
    }
}
