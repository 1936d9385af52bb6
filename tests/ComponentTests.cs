/*
 * Test small scene components one at a time: the track-code index, the arc mesh, the graph line's
 * layout, several per-frame behaviours, and the chance-driven switch between the race and pit
 * splines. Each test builds only the objects it needs and steps the engine so their start-up and
 * update code runs before the asserts.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ComponentTests
{
    /// <summary>
    /// NextDouble always returns the given value, so setting this as UnityEngine.Random.source
    /// fixes Random.value.
    /// </summary>
    class FixedRandom : System.Random
    {
        readonly double value;
        public FixedRandom(double value) { this.value = value; }
        public override double NextDouble() => value;
    }

    [Fact]
    public void SceneListGivesTheIndexOfAListedTrackCode()
    {
        // NONE is not listed and gives 0.
        Assert.Equal((10, 1, 0), (SceneList.GetIndex("SMP"), SceneList.GetIndex("ADEL"), SceneList.GetIndex("NONE")));
    }

    [Fact]
    public void ArcMeshBuildsItsArcAndRebuildsIt()
    {
        Engine.Reset();
        ArcMesh arc = new GameObject("Arc").AddComponent<ArcMesh>();
        Engine.Step(0.1f);
        Mesh mesh = arc.GetComponent<MeshFilter>().mesh;
        // The default arc has 130 vertices, which are 65 pairs bounding 64 segments, and 64 quads
        // of two triangles give 384 indices.
        Assert.Equal((130, 384), (mesh.vertices.Length, mesh.triangles.Length));

        // Four segments over 90 degrees at radius 2 and depth 0.5. The pairs run from -45 to +45
        // degrees about +z, so the first pair is (-s, 0, s) and (-s, -0.5, s), with s = 2 sin 45 ≈
        // 1.414.
        arc.Construct(4, 2, 90, 0.5f, false);
        Assert.Equal((10, 24), (mesh.vertices.Length, mesh.triangles.Length));
        float s = 2 * Mathf.Sin(45 * Mathf.Deg2Rad);
        Assert.True(mesh.vertices[0] == new Vector3(-s, 0, s));
        Assert.True(mesh.vertices[1] == new Vector3(-s, -0.5f, s));
        Assert.True(mesh.vertices[8] == new Vector3(s, 0, s));
        // Quad k uses (2k, 2k+2, 2k+1) and (2k+1, 2k+2, 2k+3), so the last quad, k = 3, starts at
        // index 18 on vertex 6.
        Assert.Equal(new[] { 0, 2, 1, 1, 2, 3 }, mesh.triangles.Take(6));
        Assert.Equal(new[] { 6, 8, 7, 7, 8, 9 }, mesh.triangles.Skip(18));

        arc.Construct(4, 2, 90, 0.5f, true);
        // With the flag set, the second vertex moves inwards instead of down, to radius 2 - 0.5 =
        // 1.5, which is 0.75 of the outer radius.
        Assert.True(mesh.vertices[1] == new Vector3(-s, 0, s) * 0.75f);
        arc.Construct(0, 2, 90, 0.5f, true);
        // Zero segments still give one quad: 4 vertices and 6 indices.
        Assert.Equal((4, 6), (mesh.vertices.Length, mesh.triangles.Length));
    }

    [Fact]
    public void GraphLineLaysOutTwentyDotsAndFollowsTheData()
    {
        Engine.Reset();
        // The static y range is 100 to 120, so a value of 110 maps halfway between the heights 54
        // and 918, to 486.
        GraphView.min = new Vector2(0, 100);
        GraphView.max = new Vector2(0, 120);
        SegmentedGraphLine graph = new GameObject("Graph").AddComponent<SegmentedGraphLine>();
        graph.circleBase = new GameObject("Dot").AddComponent<Image>().gameObject;
        graph.lineBase = new GameObject("Line");
        new GameObject("Stroke").AddComponent<Image>().transform.SetParent(graph.lineBase.transform);
        Engine.MakePrefab(graph.circleBase);
        Engine.MakePrefab(graph.lineBase);
        Engine.Run(1);
        Assert.Equal((20, 19), (graph.dots.Length, graph.lines.Count(l => l != null)));
        for (int i = 0; i < 20; i++)
        {
            Vector3 p = graph.dots[i].transform.localPosition;
            Assert.Equal(1920f * i / 20, p.x, 2);
            Assert.Equal(Mathf.Lerp(54, 918, (graph.data[i] - 100) / 20), p.y, 2);
        }
        Vector3 a = graph.dots[3].transform.localPosition, b = graph.dots[4].transform.localPosition;
        Assert.True(graph.lines[3].transform.localPosition == a);
        Assert.Equal((a - b).magnitude / 100, graph.lines[3].transform.localScale.z, 3);
        // Every line comes before every dot among the siblings, so the UI draws the dots over the
        // lines.
        Assert.True(graph.lines.Where(l => l != null).Max(l => l.transform.GetSiblingIndex()) < graph.dots.Min(d => d.transform.GetSiblingIndex()));
    }

    [Fact]
    public void SmallBehaviours()
    {
        Engine.Reset();
        Camera cam = new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        cam.transform.rotation = Quaternion.Euler(30, 40, 0);
        Billboard board = new GameObject("Board").AddComponent<Billboard>();
        var parent = new GameObject("Dial");
        DialToPosition dial = new GameObject("Needle").AddComponent<DialToPosition>();
        dial.transform.SetParent(parent.transform);
        new GameObject("Face").transform.SetParent(parent.transform);
        dial.pos = 0.25f;
        Text text = new GameObject("Waiting").AddComponent<Text>();
        text.text = "Wait";
        text.gameObject.AddComponent<DotDotDotText>();
        HideMesh hidden = new GameObject("Hidden").AddComponent<HideMesh>();
        hidden.gameObject.AddComponent<MeshRenderer>();
        WaterAnim water = new GameObject("Water").AddComponent<WaterAnim>();
        water.gameObject.AddComponent<MeshRenderer>();
        CamTarget follower = new GameObject("Follower").AddComponent<CamTarget>();
        follower.speed = 1;
        follower.target = new GameObject("Car").transform;
        follower.target.position = new Vector3(100, 0, 0);

        Engine.Step(0.1f);
        Assert.True(board.transform.forward == -cam.transform.forward && board.transform.up == cam.transform.up);
        // A dial position of 0.25 reads back as a z angle of 270. The needle is also moved after
        // the face, to sibling index 1.
        Assert.Equal(270, dial.transform.rotation.eulerAngles.z, 1);
        Assert.Equal(1, dial.transform.GetSiblingIndex());
        // The text gains one dot on the first step and one more every half second, wrapping from
        // three dots back to one.
        Assert.Equal("Wait.", text.text);
        Assert.False(hidden.GetComponent<MeshRenderer>().enabled);
        // With speed 1 and a 0.1 s step, the follower covers 0.1 of the way from the origin to the
        // car's position plus (0, 6, 20).
        Assert.True(follower.transform.position == new Vector3(100, 6, 20) * 0.1f);
        Engine.Step(0.5f);
        Assert.Equal("Wait..", text.text);
        Engine.Step(0.5f);
        Assert.Equal("Wait...", text.text);
        Engine.Step(0.5f);
        Assert.Equal("Wait.", text.text);
        Vector2 offset = water.mr.material.GetTextureOffset("_BumpMap");
        Assert.Equal((0.0008f, -0.0008f), (offset.x, offset.y));
    }

    [Fact]
    public void TrackSwapperSendsTheCarIntoThePitLaneByChance()
    {
        var race = new Race(2);
        race.Car(2, "clp", 1);
        race.Start(0.2f);
        Game game = race.game;
        // BBB, set up through race.Car(2, "clp", 1), is the car the pit switch leaves on the race
        // spline.
        Car car = race.CarOf("AAA"), firstLap = race.CarOf("BBB");
        TrackSwapper swapper = new GameObject("Swapper").AddComponent<TrackSwapper>();
        swapper.transform.SetParent(car.transform, false);
        TrackSwapper firstLapSwapper = new GameObject("Swapper").AddComponent<TrackSwapper>();
        firstLapSwapper.transform.SetParent(firstLap.transform, false);
        Engine.Step(0.01f);
        Collider pitSwitch = new GameObject("Switch") { tag = "pitSwitch" }.AddComponent<Collider>();
        Collider pitOff = new GameObject("Off") { tag = "pitOff" }.AddComponent<Collider>();

        // A draw of 0.95 sends the car into the pit lane, moving it from absolute position 100 to
        // 300 on the pit spline. A later draw of 0.5 does not.
        UnityEngine.Random.source = new FixedRandom(0.95);
        car.controller.Spline = game.raceSpline;
        car.controller.AbsolutePosition = 100;
        swapper.OnTriggerEnter(pitSwitch);
        Assert.Same(game.pitSpline, swapper.cc.Spline);
        Assert.Equal(300, swapper.cc.Position, 1);
        Assert.True(car.pitting);
        firstLapSwapper.OnTriggerEnter(pitSwitch);
        Assert.Same(game.raceSpline, firstLapSwapper.cc.Spline);

        swapper.OnTriggerEnter(pitOff);
        Assert.Same(game.raceSpline, swapper.cc.Spline);
        Assert.False(car.pitting);

        UnityEngine.Random.source = new FixedRandom(0.5);
        swapper.OnTriggerEnter(pitSwitch);
        Assert.Same(game.raceSpline, swapper.cc.Spline);
        // Random.source is static, so a fresh generator is put back for the tests that run
        // afterwards.
        UnityEngine.Random.source = new System.Random();
    }
}
