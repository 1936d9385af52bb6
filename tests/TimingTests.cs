/*
 * Checks how timing keys reach the leaderboard data, the rows and the cars on the track.
 * Leaderboard tests edit car keys, then read formatted row texts, arrows, and the order of rows
 * and side buttons. Track tests step the engine in 1/30 s frames and read each car's spline
 * controller, sector targets and the track's sector tables. Unless a test replaces it, each car
 * starts from Race's pass at sector 5, sequence 1, with 8 s to the next line.
 */
using System.Collections.Generic;
using System.Linq;
using FluffyUnderware.Curvy.Controllers;
using UnityEngine;
using Xunit;

public class LeaderboardTests
{
    [Fact]
    public void ChangedCarKeysReachTheRowsAndASwapMovesThemWithArrows()
    {
        var race = new Race(3).Start();
        race.Edit(r =>
        {
            r.Car(2, "clp", 4);
            r.Car(2, "llptm", 83.25);
            r.Car(2, "bstlptm", 61.5);
            r.Car(2, "gtld", "+1.234");
            r.Car(2, "gtnd", "0.800");
            r.Car(2, "gtpd", "1.100");
            r.Car(2, "nopt", "2");
            r.Car(2, "crtyr", "H");
            r.Car(2, "sec2tm", 20.5);
            r.Car(2, "no", "77");
            r.Car(2, "cd", "XYZ");
            r.Car(2, "isinpit", "P");
        });
        // Row 1 is still car 2, since its position stays 2; a lap time of 83.25 shows as
        // 1:23:2500, that is minutes, seconds and four fraction digits.
        CarButton row = race.Rows()[1];
        Assert.Equal(new[] { "XYZ", "77", "4", "1:23:2500", "1:01:5000", "+1.234", "0.800", "1.100", "2", "H", "20.5000" },
            new[] { row.tfCode[0].text, row.tfCarNum[0].text, row.tfLapNum.text, row.tfLapTime.text, row.tfBestLap.text, row.tfGapLead.text,
                row.tfGapNext.text, row.tfGapPrev.text, row.tfPit.text, row.tfTyre.text, row.tfSector2.text });
        // Pit state P makes the row's pit background opaque, while the car out of the pit keeps it
        // clear.
        Assert.Equal(1f, row.pittingBG.color.a);
        Assert.Equal(0f, race.Rows()[0].pittingBG.color.a);

        race.Edit(r => { r.Car(1, "pos", 2); r.Car(2, "pos", 1); }, 0.1f);
        CarButton down = race.CarOf("AAA").btn, up = race.CarOf("XYZ").btn;
        // Only RGB is compared because the arrow's alpha changes over time; 5 s after the swap it
        // has faded to zero.
        Assert.Equal(Color.red, new Color(down.posArrow.color.r, down.posArrow.color.g, down.posArrow.color.b));
        Assert.Equal(Color.green, new Color(up.posArrow.color.r, up.posArrow.color.g, up.posArrow.color.b));
        Assert.Equal(180f, down.posArrow.transform.rotation.eulerAngles.z, 1);
        Engine.Run(1);
        // The rows and side buttons reorder within a second, after the arrows have already
        // changed.
        Assert.Equal(new[] { "XYZ", "AAA", "CCC" }, race.Rows().Select(r => r.tfCode[0].text));
        var side = race.game.sidePanel.cars.Select(c => c.GetComponent<CarSideButton>())
            .OrderByDescending(b => ((RectTransform)b.transform).anchoredPosition.y).Select(b => b.tfPos.text + b.car.cd.code);
        Assert.Equal(new[] { "1XYZ", "2AAA", "3CCC" }, side);
        Engine.Run(4);
        Assert.Equal(0f, down.posArrow.color.a);
        race.NoErrors();
    }

    [Fact]
    public void KeysAreRoutedToTheSessionOrToTheCarOfTheirNumber()
    {
        var race = new Race(2);
        race.td["lb_unknown"] = 1;
        race.Car(2, "mystery", 1);
        race.Start();
        LeaderboardData lb = race.game.comms.leaderboard;
        // Cars are keyed by car number minus one, and the unknown session key and car key are
        // ignored without errors.
        Assert.Equal(new[] { 0, 1 }, lb.cars.Keys.OrderBy(k => k));
        Assert.Equal(2, lb.numCars);
        Assert.Same(lb.cars[0], lb.egCar);
        Assert.Equal("BBB", lb.cars[1].code);
        Assert.Equal("7", lb.event_number);
        race.NoErrors();

        // Built straight from a snapshot: a key without a number prefix is dropped, car number 0
        // makes no entry, and car 3 alone yields a single entry at index 2 with nothing before it.
        var headers = new Dictionary<string, object> { ["misc_value"] = 5, ["0_pos"] = 1, ["3_pos"] = 2, ["lb_evno"] = "9" };
        lb = new LeaderboardData(new Firebase.Database.DataSnapshot("td", headers), race.game.comms);
        Assert.Equal(new[] { 2 }, lb.cars.Keys);
        Assert.Equal(2, lb.cars[2].position);
        Assert.Equal("9", lb.event_number);
    }

    [Theory]
    [InlineData(float.NaN, "?")]
    [InlineData(0f, "---")]
    [InlineData(45.5f, "45.5000")]
    [InlineData(83.25f, "1:23:2500")]
    public void LapTimesAreFormatted(float t, string shown)
    {
        var race = new Race(1).Start(0.1f);
        Assert.Equal(shown, race.Rows()[0].mSSffff(t));
    }
}

public class TrackTests
{
    /// <summary>
    /// Steps the engine in 1/30 s frames and records the controller's position after each one.
    /// </summary>
    static List<float> Follow(SplineController c, float seconds)
    {
        var seen = new List<float>();
        for (int i = 0; i < seconds * 30; i++) { Engine.Step(1 / 30f); seen.Add(c.AbsolutePosition); }
        return seen;
    }

    [Fact]
    public void ATimingPassMovesTheCarTowardTheNextSectorNeverBackwards()
    {
        var race = new Race(2).Start();
        Car car = race.CarOf("AAA");
        float before = car.controller.AbsolutePosition;
        Assert.InRange(before, 1000, 1500);
        // The next pass, at sector 6 with sequence 2, sets the car's segment to 1500 to 2000; over
        // 6 s its position must never decrease and must end between 1500 and 2100.
        race.Edit(r => r.Car(1, "u", Race.Pass(6, 2, 1009, 8)), 0);
        List<float> seen = Follow(car.controller, 6);
        Assert.Equal(1500, car.lastPos);
        Assert.Equal(2000, car.nextPos);
        Assert.All(seen.Zip(seen.Skip(1)), p => Assert.True(p.Second >= p.First));
        Assert.InRange(seen.Last(), 1500, 2100);
        race.NoErrors();
    }

    [Fact]
    public void ACarCloseBehindDoesNotPassOnScreen()
    {
        var race = new Race(2);
        // Both cars passed sector 5 within 0.05 s, but the follower predicts 5 s to the next line
        // against the leader's 8, so left alone it would overtake.
        race.Car(1, "u", Race.Pass(5, 1, 1001, 8));
        race.Car(2, "u", Race.Pass(5, 1, 1001.05, 5));
        race.Start(0.1f);
        Car leader = race.CarOf("AAA"), follower = race.CarOf("BBB");
        for (int i = 0; i < 150; i++)
        {
            Engine.Step(1 / 30f);
            // Over 5 s the follower never gets more than 0.01 ahead, and its time to next ends up
            // stretched past 5.
            Assert.True(follower.controller.AbsolutePosition <= leader.controller.AbsolutePosition + 0.01f);
        }
        Assert.True(follower.sectorTTN > 5);
    }

    [Fact]
    public void GridPitLaneHidingAndPace()
    {
        var race = new Race(3);
        race.td["lb_st"] = "W";
        // Status W with reversed positions puts the cars on the grid; in game.cars order they sit
        // 7.5 apart, at 2942.5, 2935 and 2927.5.
        for (int n = 1; n <= 3; n++) { race.Car(n, "pos", 4 - n); race.Car(n, "u", Race.Pass(4, 1, 1004 - n, 8)); }
        race.Start();
        Game game = race.game;
        Car second = race.CarOf("BBB");
        Assert.Equal(new[] { 2942.5f, 2935f, 2927.5f }, game.cars.Select(c => c.controller.AbsolutePosition));

        race.Edit(r => r.td["lb_st"] = "G", 2);
        // After green, each car is somewhere between 0 and its own data estimate.
        Assert.All(game.cars, c => Assert.InRange(c.controller.AbsolutePosition, 0, c.dataEstPos));
        race.Edit(r => { for (int n = 1; n <= 3; n++) r.Car(n, "u", Race.Pass(5, 2, 1012 - n, 8)); });
        float[] order = game.cars.Select(c => c.controller.AbsolutePosition).ToArray();
        // A pass at sector 5 puts every car between 500 and 1000, further ahead the earlier it
        // comes in game.cars.
        Assert.All(order, p => Assert.InRange(p, 500, 1000));
        Assert.Equal(order.OrderByDescending(p => p), order);

        // Pit state P moves BBB onto the pit spline at 400 − 50 − 6.6 = 343.4. G keeps it there
        // for a second, and T moves it about 25 further within one second with pitting set.
        race.Edit(r => r.Car(2, "isinpit", "P"), 0.2f);
        Assert.Same(game.pitSpline, second.controller.Spline);
        Assert.Equal(400 - 50 - 6.6f, second.controller.AbsolutePosition, 2);
        race.Edit(r => r.Car(2, "isinpit", "G"), 1);
        Assert.Equal(400 - 50 - 6.6f, second.controller.AbsolutePosition, 2);
        race.Edit(r => r.Car(2, "isinpit", "T"), 1);
        Assert.Equal(400 - 50 - 6.6f + 25, second.controller.AbsolutePosition, 0);
        Assert.True(second.pitting);

        // Status S marks the car stopped and hides its icon; A restores both.
        race.Edit(r => r.Car(3, "st", "S"), 0.1f);
        Car third = race.CarOf("CCC");
        Assert.True(third.stopped);
        Assert.False(third.icon.gameObject.activeSelf);
        float parked = third.controller.AbsolutePosition;
        race.Edit(r => r.Car(3, "st", "A"), 0.1f);
        Assert.False(third.stopped);
        Assert.True(third.icon.gameObject.activeSelf);

        // With lb_tnxtm set to 2, AAA's time to next, 8 from its pass, reads 16 after one tiny
        // step.
        race.Edit(r => r.td["lb_tnxtm"] = 2, 0);
        Engine.Step(0.0001f);
        Assert.Equal(16, race.CarOf("AAA").sectorTTN, 1);
        race.NoErrors();
    }

    [Fact]
    public void PassesOutOfSequenceAreIgnoredAndBadTimesToNextReplaced()
    {
        var race = new Race(1);
        race.td["lb_tmdflt_s_4"] = 7;
        race.td["lb_tmdflt_s_5"] = 9.5;
        race.td["lb_tmdflt_s_0"] = 30;
        // A time to next of 0 is replaced by sector 5's default, 9.5 from lb_tmdflt_s_5.
        race.Car(1, "u", Race.Pass(5, 5, 1001, 0));
        race.Start();
        Car car = race.CarOf("AAA");
        Assert.Equal(9.5f, car.cd.time_to_next);

        // Sequence 4 is below the held 5, so that pass is dropped and the car stays at 1000.
        // Sequence 6 is taken, and its time to next of 600 gives way to sector 6's time from the
        // track table.
        race.Edit(r => r.Car(1, "u", Race.Pass(6, 4, 1009, 8)));
        Assert.Equal(1000, car.lastPos);
        race.Edit(r => r.Car(1, "u", Race.Pass(6, 6, 1010, 600)));
        Assert.Equal(1500, car.lastPos);
        Assert.Equal(race.game.trackInfo.GetSectorTime(6), car.cd.time_to_next);
        // The default table is read by sector index, so lb_tmdflt_s_0 and lb_tmdflt_s_4 come back
        // as 30 and 7.
        Assert.Equal(30, race.game.trackInfo.GetSectorTime(0));
        Assert.Equal(7, race.game.trackInfo.GetSectorTime(4));
    }

    [Fact]
    public void SectorLengthsFromTheTimingTableWrapPastTheFinish()
    {
        var race = new Race(1);
        race.td["lb_ln_0"] = 2950;
        race.td["lb_ln_1"] = 2700;
        race.td["lb_ln_2"] = 2900;
        race.td["lb_ln_4"] = 600;
        race.td["lb_ln_5"] = 1400;
        race.td["lb_ln_6"] = 2200;
        race.td["lb_ln_ttl"] = 3000;
        race.Start();
        TrackInfo track = race.game.trackInfo;
        // Lengths 4 to 6 and the lap total give 600, 1400, 2200 and 3000 after the start at 0. The
        // list then continues one lap on: 600 + 3000 = 3600 and 1400 + 3000 = 4400.
        Assert.Equal(new float[] { 0, 600, 1400, 2200, 3000, 3600, 4400 }, track.sectorPositions);
        // Keys 0 to 2 hold the pole position, pit entry and pit main lengths.
        Assert.Equal((2950f, 2700f, 2900f), (track.polePosition, track.pitEntry, track.pitMain));
    }
}
