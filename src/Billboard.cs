using UnityEngine;

public class Billboard : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
		// Align to the main camera
		if (Camera.main == null) { return; }
		transform.rotation = Camera.main.transform.rotation;
		// Copying the camera's rotation points forward away from it. The half turn points it back.
		transform.Rotate(Vector3.up * 180);
	}
}
