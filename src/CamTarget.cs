using UnityEngine;

public class CamTarget : MonoBehaviour {
    public float speed;
    public Transform target;
    public Transform topCameraBounds;
    public Vector3 topCamTargetDefaultPosition;
    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
		if(target != null) {
			// Eases toward a point 20 ahead and 6 above the followed transform, closing deltaTime
			// * speed of the gap per frame.
			transform.position +=  (target.position+target.forward*20+target.up*6 - transform.position)*Time.deltaTime*speed;
		}
	}
}
