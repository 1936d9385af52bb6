using System.Linq;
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
        Assert.Equal((63f, 2f), (third.llptm[1], third.gtlatcl[1]));
        race.NoErrors();
    }
}
