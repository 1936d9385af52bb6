using UnityEngine;

/// <summary>
/// Points a dial needle using pos as a fraction of a turn. For example, 0.25 turns it 90 degrees
/// clockwise.
/// </summary>
public class DialToPosition : MonoBehaviour
{
    public float pos;
	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
        // Moving it to the last sibling draws the needle above its siblings each frame.
        transform.SetAsLastSibling();
        transform.rotation = Quaternion.identity;
        transform.Rotate(Vector3.forward * -pos * 360);
    }
}
