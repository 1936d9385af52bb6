using UnityEngine;

/// <summary>
/// Hides the object's mesh at start while leaving the object active.
/// </summary>
public class HideMesh : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        GetComponent<MeshRenderer>().enabled = false;
    }


    // Update is called once per frame
    void Update()
    {

    }
}
