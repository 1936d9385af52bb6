using UnityEngine;

/// <summary>
/// Holds line parameters only; the shown code does not draw anything.
/// </summary>
public class LineSegment : MonoBehaviour
{
    public float lineThickness;
    public Color color;

    public float length;

    public Vector3 start;
    public Vector3 end;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {


    }

}
