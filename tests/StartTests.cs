/*
 * Starts the scene with cars 1 and 3 swapped and checks that the connecting panel closes and rows
 * follow position, not car number. Then builds a scene on a file never written and checks it stays
 * on the connecting panel, logs why and throws nothing.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void SceneLoadsTheTimingTableAndShowsTheCarsInPositionOrder()
    {
        var race = new Race(3);
        race.Car(1, "pos", 3);
        race.Car(3, "pos", 1);
        race.Start(1);

        Assert.False(race.game.panelConnecting.activeSelf);
        Assert.Equal(3, race.game.cars.Count);
        Assert.Equal(new[] { "CCC", "BBB", "AAA" }, race.Rows().Select(r => r.tfCode[0].text));
        CarData third = race.game.comms.leaderboard.cars[2];
        // Car 3's keys hold 60 + 3 and 3 − 1, read into index 1 of its arrays.
        Assert.Equal((63f, 2f), (third.llptm[1], third.gtlatcl[1]));
        race.NoErrors();

        // A database that can't be reached: the app stays on its connecting panel and logs why.
        TextWriter stderr = Console.Error, log = new StringWriter();
        Console.SetError(log);
        Scene down = Scene.Build(race.file.Replace(".json", "-down.json"));
        Engine.Run(1);
        Console.SetError(stderr);
        Assert.True(down.game.panelConnecting.activeSelf);
        Assert.Contains("Could not load timing data", log.ToString());
        Assert.Empty(Engine.exceptions);
    }
}
