/*
 * Drive the race chart web view through the chart button and the URL messages its page sends back.
 * The tests check when the button and the view exist, the Android window's full-screen flags, the
 * scripts run in the page, and what carries over a pause.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ChartTests
{
    /// <summary>
    /// Masks on AndroidJavaObject.window.flags, matching Android's FLAG_FULLSCREEN and
    /// FLAG_FORCE_NOT_FULLSCREEN. The tests check that just one of the two is set.
    /// </summary>
    const int FullScreen = 0x400, NotFullScreen = 0x800;

    /// <summary>
    /// Null when no object named WebView exists, which is how these tests see that the view was
    /// destroyed.
    /// </summary>
    static UniWebView View() => GameObject.Find("WebView")?.GetComponent<UniWebView>();

    [Fact]
    public void TheChartButtonShowsOnlyDuringARace()
    {
        var race = new Race(2).Start();
        GameObject button = race.scene.chartButton.gameObject;
        Assert.True(button.activeSelf);
        Engine.Invoke(() => race.scene.chartButton.onClick.Invoke());
        Assert.True(View().isShown);

        // Event codes Q1 and Q5 hide the button and remove an open view, while r3 and R6 bring the
        // button back.
        race.Edit(r => r.td["lb_evcd"] = "Q1", 0.1f);
        Assert.False(button.activeSelf);
        Assert.Null(View());
        race.Edit(r => r.td["lb_evcd"] = "r3", 0.1f);
        Assert.True(button.activeSelf);

        Engine.Invoke(() => race.scene.chartButton.onClick.Invoke());
        Engine.Pause(true);
        race.Edit(r => r.td["lb_evcd"] = "Q5", 0.1f);
        Engine.Pause(false);
        Assert.Null(View());
        race.Edit(r => r.td["lb_evcd"] = "R6", 0.1f);
        Engine.Invoke(() => race.scene.chartButton.onClick.Invoke());
        Assert.True(View().isShown);
        Engine.Invoke(() => View().Navigate("uniwebview://close"));
        race.NoErrors();
    }

    [Fact]
    public void TheChartOpensFullScreenTalksToThePageAndSurvivesAPause()
    {
        var race = new Race(2).Start();
        string dbId = race.game.comms.databaseId;
        Engine.Invoke(() => race.scene.chartButton.onClick.Invoke());
        UniWebView view = View();
        Assert.True(view.isShown);
        Assert.True(File.Exists(new System.Uri(view.url).LocalPath));
        Assert.EndsWith("StreamingAssets/chart/chartist.html", view.url);
        Assert.Equal((0f, 0f, 1080f, 1920f), (view.Frame.x, view.Frame.y, view.Frame.width, view.Frame.height));
        Assert.Equal(FullScreen, AndroidJavaObject.window.flags & (FullScreen | NotFullScreen));

        Engine.Invoke(() => view.Navigate("uniwebview://unityinit"));
        // The second argument is the saved driver selection, which is empty before any
        // selectedDrivers message.
        Assert.Equal("App.Chart.unityInit({dbUrl:'https://" + dbId + ".firebaseio.com'},'')", view.scripts[^1]);
        Engine.Invoke(() => view.Navigate("uniwebview://selectedDrivers?IDs=1,2"));
        Assert.Equal("1,2", ChartScript.selectedDriversIDs);

        Engine.Invoke(() => view.Navigate("uniwebview://close"));
        Assert.False(view.isShown);
        Assert.Equal(NotFullScreen, AndroidJavaObject.window.flags & (FullScreen | NotFullScreen));
        Engine.Invoke(() => race.scene.chartButton.onClick.Invoke());
        Assert.True(view.isShown);
        Assert.Equal("App.Chart.refreshData()", view.scripts[^1]);

        Engine.Pause(true);
        // Uses == rather than Assert.Null because a destroyed Unity object is still a live
        // reference but compares equal to null.
        Assert.True(view == null);
        Assert.Null(View());
        Engine.Pause(false);
        UniWebView reopened = View();
        Assert.True(reopened.isShown);
        Engine.Invoke(() => reopened.Navigate("uniwebview://unityinit"));
        // The IDs 1,2 sent before the pause are handed back in unityInit, and the stored selection
        // is then cleared.
        Assert.EndsWith(",'1,2')", reopened.scripts[^1]);
        Assert.Equal("", ChartScript.selectedDriversIDs);
        Engine.Invoke(() => reopened.Navigate("uniwebview://close"));
        race.NoErrors();
    }
}
