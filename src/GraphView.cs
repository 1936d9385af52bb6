using UnityEngine;

/// <summary>
/// The value range of the graph: SegmentedGraphLine maps min.y to max.y onto the graph's height.
/// </summary>
public class GraphView
{
    public static Vector2 min;
    public static Vector2 max;
}
