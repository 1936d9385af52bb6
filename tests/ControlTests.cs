/*
 * Test how taps, touches and drags change the race view: picking a car from its row or from the
 * side list, the chase and top cameras, the panel's drag handle, and the tab pane with its nested
 * lists. Each test starts a Race and feeds input, either by calling handlers inside Engine.Invoke
 * or by setting Input.touches. It then runs the engine so per-frame code reacts before the
 * asserts.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class SelectionTests
{
    static PointerEventData At(float x, float y) => new PointerEventData(EventSystem.current) { position = new Vector2(x, y) };

    [Fact]
    public void TappingARowOrASideEntrySelectsThatCar()
    {
        var race = new Race(3).Start();
        Game game = race.game;
        Assert.Equal("AAA", game.selectedCar.cd.code);

        CarButton row = race.Rows()[2];
        Engine.Invoke(() => row.GetComponentInChildren<Button>().onClick.Invoke());
        Engine.Run(0.1f);
        Car ccc = race.CarOf("CCC");
        Assert.Same(ccc, game.selectedCar);
        // Selecting a row also moves the selection highlight under that row, aims the camera
        // target at the car and slides the side highlight onto the car's side button.
        Assert.Same(row.transform, game.ui.selectionHilite.transform.parent);
        Assert.Same(ccc.transform, race.scene.camTarget.target);
        Assert.True((((RectTransform)ccc.sideBtn.transform).anchoredPosition - game.sidePanel.rtHilite.anchoredPosition).magnitude < 1);

        // The side list hangs from y 1800, 600 high: three rows of 200, position 1 at the top.
        Engine.Invoke(() => game.sidePanel.OnPointerClick(At(1000, 1800 - 250)));
        // A tap at 1800 - 250 is 250 below the top, inside the second 200-unit row, so position 2,
        // BBB, is chosen.
        Assert.Equal("BBB", game.selectedCar.cd.code);
        Engine.Invoke(() => game.sidePanel.OnPointerClick(At(1000, 1800 + 10)));
        Engine.Invoke(() => game.sidePanel.OnPointerClick(At(1000, 1800 - 650)));
        // Taps 10 above the list and 650 below its top, past its 600-unit height, select nothing
        // and leave BBB.
        Assert.Equal("BBB", game.selectedCar.cd.code);
        race.NoErrors();
    }
}

public class CameraTests
{
    static Touch Finger(int id, TouchPhase phase, float x, float y, float dx, float dy) =>
        new Touch { fingerId = id, phase = phase, position = new Vector2(x, y), deltaPosition = new Vector2(dx, dy) };

    /// <summary>
    /// The same touches are reported on every frame for the given time, then cleared so later
    /// frames see none.
    /// </summary>
    static void Hold(float seconds, params Touch[] touches)
    {
        Input.touches = touches;
        Engine.Run(seconds);
        Input.touches = new Touch[0];
    }

    [Fact]
    public void ChaseCameraFollowsAndTouchesMoveIt()
    {
        var race = new Race(2);
        race.td["lb_st"] = "W";
        race.Start(4);
        CamMover mover = race.game.camMover;
        Transform cam = mover.transform, target = mover.target;
        Vector3 toTarget = target.position - cam.position;
        Assert.True(Vector3.Dot(cam.forward, toTarget.normalized) > 0.999f);
        Assert.InRange(toTarget.magnitude, 150, 250);
        Assert.Equal(mover.height / 15, Camera.main.nearClipPlane, 3);
        Assert.Equal(mover.height + 3000, Camera.main.farClipPlane, 3);
        // Cars are scaled by their distance from the camera: at 200 units the scale is 200 / 250 =
        // 0.8, and at 100 it is held at 0.5.
        Assert.Equal(Mathf.Max(0.5f, toTarget.magnitude / 250), race.CarOf("AAA").transform.localScale.x, 2);

        // A one-finger drag upwards held for a second lowers the camera to its minimum above the
        // target. Dragging down raises it to its maximum.
        Hold(1, Finger(0, TouchPhase.Moved, 500, 500, 0, 100));
        Assert.Equal(mover.minHeight + target.position.y, mover.height, 2);
        Hold(1, Finger(0, TouchPhase.Moved, 500, 500, 0, -100));
        Assert.Equal(mover.maxHeight + target.position.y, mover.height, 2);

        // A finger marked as over the UI is ignored, so the height stays at its maximum.
        EventSystem.current.pointersOverUI.Add(0);
        Hold(1, Finger(0, TouchPhase.Moved, 500, 500, 0, 100));
        Assert.Equal(mover.maxHeight + target.position.y, mover.height, 2);
        EventSystem.current.pointersOverUI.Clear();

        float before = mover.height;
        // Both fingers begin first, 200 apart. Then they move to 400 apart, which lowers the
        // camera by more than 5%.
        Input.touches = new[] { Finger(0, TouchPhase.Began, 400, 900, 0, 0), Finger(1, TouchPhase.Began, 600, 900, 0, 0) };
        Engine.Step(1 / 30f);
        Hold(0.5f, Finger(0, TouchPhase.Moved, 300, 900, 0, 0), Finger(1, TouchPhase.Moved, 700, 900, 0, 0));
        Assert.True(mover.height < before * 0.95f);

        Vector3 start = cam.position, right = cam.right;
        // Two fingers each moving 60 units right per frame pan the camera against its right
        // vector, by more than 10 units in half a second.
        Hold(0.5f, Finger(0, TouchPhase.Moved, 300, 900, 60, 0), Finger(1, TouchPhase.Moved, 700, 900, 60, 0));
        Assert.True(Vector3.Dot(cam.position - start, right) < -10);
        race.NoErrors();
    }

    [Fact]
    public void LoadingTopAndChaseViews()
    {
        var race = new Race(2).Start(0);
        CamMover mover = race.game.camMover;
        CamTarget ct = race.scene.camTarget;
        Engine.Step(0.0001f);
        Assert.True(race.game.panelConnecting.activeSelf);
        Assert.True((mover.loadPos - mover.transform.position).magnitude < 1);

        Engine.Run(1);
        Engine.Invoke(() => race.scene.topCameraButton.onClick.Invoke());
        Assert.True(mover.topCam);
        Assert.Same(race.game.trackInfo.cameraBounds, ct.target);
        Assert.Equal(600, mover.height);
        Engine.Run(3);
        Vector3 bounds = ct.target.position;
        // After three seconds the camera target sits near the bounds, plus 20 along their forward
        // and 6 along their up.
        Assert.True((ct.transform.position - (bounds + ct.target.forward * 20 + ct.target.up * 6)).magnitude < 10);

        Engine.Invoke(() => race.CarOf("BBB").btn.GetComponentInChildren<Button>().onClick.Invoke());
        Assert.False(mover.topCam);
        // Choosing a car leaves the top view, and the height restarts at 150 above the camera
        // target's current y.
        Assert.Equal(150 + ct.transform.position.y, mover.height, 3);
        Assert.Same(race.CarOf("BBB").transform, ct.target);
        race.NoErrors();
    }
}

public class PanelTests
{
    [Fact]
    public void TheDragHandleMovesThePanelTheViewAndTheSideList()
    {
        var race = new Race(3).Start();
        DragHandle handle = race.game.dragHandle;
        SlideToPos side = race.scene.sideSlide;
        Assert.Equal(1495, handle.targetArea.offsetMin.y, 1);

        handle.OnPointerClick(null);
        Engine.Run(3);
        // A tap toggles the panel. The first tap brings its bottom edge to 280, and both list
        // areas follow 1420 below it. The camera viewport then starts at 280 / 1920 ≈ 0.146 of the
        // screen, and the side list slides out by its offset.
        Assert.Equal(280, handle.targetArea.offsetMin.y, 0);
        Assert.Equal(280 - 1420, handle.ldrBoardArea.offsetMin.y, 0);
        Assert.Equal(280 - 1420, handle.championshipArea.offsetMin.y, 0);
        Assert.Equal(280 / 1920f, Camera.main.rect.y, 3);
        Assert.True(side.isHidden);
        Assert.True((side.basePos + side.offset - side.rt.anchoredPosition).magnitude < 1);

        handle.OnPointerClick(null);
        Engine.Run(3);
        // The second tap returns the panel to 1620 and keeps 1494 between its edges, so the top
        // offset is 1620 - 1494 = 126.
        Assert.Equal(1620, handle.targetArea.offsetMin.y, 0);
        Assert.Equal(1620 - 1494, handle.targetArea.offsetMax.y, 0);
        Assert.False(side.isHidden);
        Assert.True((side.basePos - side.rt.anchoredPosition).magnitude < 1);

        handle.OnBeginDrag(null);
        handle.OnDrag(new PointerEventData(null) { position = new Vector2(500, 900) });
        // A tap after a drag leaves the panel where the drag put it, at 900, instead of toggling
        // it.
        handle.OnPointerClick(null);
        Engine.Run(2);
        Assert.Equal(900, handle.targetArea.offsetMin.y, 0);
        Assert.Equal(900 / 1920f, Camera.main.rect.y, 3);
        race.NoErrors();

        // A taller screen: the canvas is matched on width, so reference units are scaled by aspectCorrection 0.8.
        handle = new Race(3).Start(1, 2400).game.dragHandle;
        handle.OnPointerClick(null);
        Engine.Run(3);
        // At height 2400 the correction is 1920 / 2400 = 0.8, so the same 280 becomes 350 units,
        // while the viewport fraction stays 280 / 1920.
        Assert.Equal(280 / 0.8f, handle.targetArea.offsetMin.y, 0);
        Assert.Equal(280 / 1920f, Camera.main.rect.y, 3);
    }

    [Fact]
    public void DragPanelFollowsADragDirectly()
    {
        Engine.Reset();
        var area = new GameObject("Area", typeof(RectTransform)).GetComponent<RectTransform>();
        DragPanel panel = new GameObject("Handle").AddComponent<DragPanel>();
        panel.targetArea = area;
        panel.gameAspectCorrection = 1;
        Engine.Run(0.1f);
        panel.OnDrag(new PointerEventData(null) { position = new Vector2(0, 700) });
        Assert.Equal(700, area.offsetMin.y);
        panel.OnDrag(new PointerEventData(null) { position = new Vector2(0, 1700) });
        // A drag to 1700 is held at the upper limit of 1620, and the top offset becomes 1620 -
        // 1494 = 126.
        Assert.Equal((1620f, 126f), (area.offsetMin.y, area.offsetMax.y));
    }
}

public class TabTests
{
    static int[] Lit(Scene s) => Enumerable.Range(0, 4).Where(i => s.tabs.buttons[i].GetComponentInChildren<Text>().color == s.tabs.hiliteColor).ToArray();

    static void TapTab(Scene s, int tab)
    {
        Engine.Invoke(() => s.tabs.buttons[tab].GetComponent<Button>().onClick.Invoke());
        Engine.Run(0.1f);
    }

    /// <summary>A sideways swipe over the leaderboard list, as the event system hands it on: the list gives the drag to the pane.</summary>
    static void Swipe(Scene s, float dx)
    {
        // Ten drag events of dx / 10 each add up to the whole swipe.
        var e = new PointerEventData(EventSystem.current) { delta = new Vector2(dx / 10, 0) };
        // The list's OnBeginDrag hands the drag on by setting e.pointerDrag to the pane, which is
        // read back on the next line.
        Engine.Invoke(() => { s.leaderboardList.sr.OnBeginDrag(e); s.leaderboardList.OnBeginDrag(e); });
        ScrollRect pane = e.pointerDrag.GetComponent<ScrollRect>();
        for (int i = 0; i < 10; i++)
        {
            Engine.Invoke(() => { pane.OnDrag(e); s.scrollPane.OnDrag(e); });
            Engine.Step(1 / 30f);
        }
        for (int i = 0; i < 9; i++)
            Engine.Step(1 / 30f); // the finger holds still before it lifts
        Engine.Invoke(() => { pane.OnEndDrag(e); s.scrollPane.OnEndDrag(e); });
    }

    [Fact]
    public void TabTapsAndSwipesScrollThePaneSnapAndLightTheirLabel()
    {
        var race = new Race(3).Start();
        Scene s = race.scene;
        ScrollRect pane = s.scrollPane.sr;
        Assert.Equal(new[] { 0 }, Lit(s));
        TapTab(s, 2);
        // Four pages give a range of three page widths, so tab 2 sits at 2/3. The highlight lies
        // at 0.125 + 0.495 × 2/3 ≈ 0.455 of the 1080 width.
        Assert.Equal(2 / 3f, pane.horizontalNormalizedPosition, 3);
        Assert.Equal(0.125f + 0.495f * 2 / 3, s.tabHilite.transform.position.x / 1080, 2);
        Assert.Equal(new[] { 2 }, Lit(s));
        TapTab(s, 3);
        Assert.Equal(new[] { 3 }, Lit(s));
        TapTab(s, 0);
        Assert.Equal(new[] { 0 }, Lit(s));
        Assert.Equal(0f, s.tabs.transform.position.x);

        Swipe(s, -0.45f * 3240);
        Assert.False(race.game.ui.dragging);
        Engine.Run(3);
        Assert.InRange(pane.horizontalNormalizedPosition, 0.37f, 0.39f);
        Assert.Equal(1, s.tabs.selectedTab);
        Assert.Equal(new[] { 1 }, Lit(s));

        Swipe(s, -3000);
        Engine.Run(1);
        Assert.Equal((1f, 3), (pane.horizontalNormalizedPosition, s.tabs.selectedTab));
        Assert.Equal(new[] { 3 }, Lit(s));

        // Moving the leaderboard content straight to x -1100 is enough for the UI to report tab 2,
        // and every row's driver column moves to x 1400.
        race.game.ui.scrollContentLdrBd.anchoredPosition = new Vector2(-1100, 0);
        Engine.Run(0.1f);
        Assert.Equal(2, race.game.ui.currentTab);
        Assert.All(race.Rows(), r => Assert.Equal(1400, r.driverRect.anchoredPosition.x));
        race.NoErrors();
    }

    [Fact]
    public void NestedListsHandHorizontalDragsToThePane()
    {
        var race = new Race(3).Start();
        Scene s = race.scene;
        ScrollRect pane = s.leaderboardList.parentScrollView;
        var drag = new PointerEventData(EventSystem.current) { delta = new Vector2(-30, 5) };
        // A mostly sideways delta of (-30, 5) makes the list pass the drag to the pane. Both lists
        // then go into throwing mode with vertical scrolling off, and the list's OnDrag moves the
        // pane's content by -30.
        s.leaderboardList.OnBeginDrag(drag);
        Assert.Same(pane.gameObject, drag.pointerDrag);
        Assert.True(pane.dragging);
        Assert.All(new[] { s.leaderboardList, s.championshipList }, l => Assert.Equal((true, false), (l.isThrowing, l.sr.vertical)));
        s.leaderboardList.OnDrag(drag);
        Assert.Equal(-30, pane.content.anchoredPosition.x);
        s.leaderboardList.OnEndDrag(drag);
        Assert.False(pane.dragging);

        var vertical = new PointerEventData(EventSystem.current) { delta = new Vector2(2, 30) };
        s.championshipList.OnBeginDrag(vertical);
        // A mostly vertical delta of (2, 30) keeps the drag in the list. There is no pointerDrag,
        // vertical scrolling is back on, and the pane stays at -30.
        Assert.Null(vertical.pointerDrag);
        Assert.All(new[] { s.leaderboardList, s.championshipList }, l => Assert.Equal((false, true), (l.isThrowing, l.sr.vertical)));
        s.championshipList.OnDrag(vertical);
        Assert.Equal(-30, pane.content.anchoredPosition.x);
    }
}
