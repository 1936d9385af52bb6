/*
 * Drives a touch-controlled camera that trails a target transform. Each frame it applies decaying
 * pan velocities, eases its distance and height toward values set by height, dist and viewClip,
 * then looks at the target. Touches that are not over UI feed those velocities and the height: one
 * finger tilts and swings, several fingers pan, and a two-finger pinch scales height. In
 * top-camera mode the transform that CamTarget follows is panned as well. Clip planes and car
 * scale then follow height and distance.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CamMover : MonoBehaviour {
    public Game game;
    public Transform target;
    CamTarget ct;
    public Transform topCamPos;
    public float height;
    public float dist;
    public float camSpeed;
    public float viewClip;
    public float maxHeight, minHeight;
    public float defaultHeight;
    public float pinchStartDist;
    public float zoomStart;
    public float pinchScale;
    public bool topCam;
    public Vector3 TrackCamPos;
    /// <summary>
    /// Touch deltas feed these velocities, and they are multiplied by damping every frame, so
    /// damping 0.9 leaves about 0.35 after ten frames.
    /// </summary>
    public float sideVel, forwardVel;
    public Vector2 rotationSpeed, panSpeed;
    public float damping;
    public Vector3 loadPos, loadDir;
    // Use this for initialization
    void Start() {
        TrackCamPos = transform.position;
        game = Game.instance;
        ct = target.GetComponent<CamTarget>();


    }

    // Update is called once per frame
    void Update() {
        // Higher cameras pan faster: height 250 gives 1.0 and height 0 gives 0.5.
        float panSpeedScalar = 0.5f + height / 500f;
        // Forward is flattened onto the ground plane, so panning never changes altitude.
        Vector3 trueForward = new Vector3(transform.forward.x, 0, transform.forward.z).normalized;
        transform.localPosition -= trueForward * forwardVel * panSpeed.y * panSpeedScalar * Time.deltaTime;
        transform.localPosition -= transform.right * sideVel * panSpeed.x * panSpeedScalar * Time.deltaTime;
        // With two or more fingers, the velocities are damped twice more this frame. The target is
        // moved by the same offset, so camera and target pan together instead of the camera
        // swinging around.
        if (Input.touchCount>1 && !game.dragHandle.isDragging) {
            sideVel *= damping * damping;
            forwardVel *= damping * damping;
            target.rotation = transform.rotation;
            target.localPosition-=trueForward * forwardVel * panSpeed.y * panSpeedScalar*Time.deltaTime;
            target.localPosition -= transform.right * sideVel * panSpeed.x * panSpeedScalar*Time.deltaTime;
            if (topCam) {
                ct.target.rotation = transform.rotation;
                ct.target.localPosition -= trueForward * forwardVel * panSpeed.y * panSpeedScalar * Time.deltaTime*2.5f;
                ct.target.localPosition -= transform.right * sideVel * panSpeed.x * panSpeedScalar * Time.deltaTime;

                // The limit is half the bounds' x scale, e.g. scale 1000 allows 500 from the
                // default position; beyond it the offset from the default position is scaled down
                // by the overshoot ratio.
                float currentDist = (ct.target.position- ct.topCamTargetDefaultPosition).magnitude;
                float max = ct.target.transform.lossyScale.x/2;
                float scalar = currentDist/max;
                if (scalar > 1) {
                    ct.target.position = ct.topCamTargetDefaultPosition + (ct.target.position - ct.topCamTargetDefaultPosition) / scalar;
                }
            }
        } 
        sideVel *= damping;
        forwardVel *= damping;


        // This is the distance to the target, not the vertical height.
        float currentHeight = (transform.position - target.position).magnitude;

        // Steps along the view direction in proportion to the error from (dist + height) *
        // viewClip. For example, with desired 300, current 400, camSpeed 2 and deltaTime 0.02, it
        // moves 4 units closer.
        Vector3 destinationPosition = transform.position + transform.forward * (currentHeight - (dist + height) * viewClip) * Time.deltaTime * camSpeed;
        transform.position = destinationPosition;
        transform.localPosition += Vector3.up * ((height * viewClip + (target.position.y - transform.localPosition.y)) * Time.deltaTime) * camSpeed;

        transform.LookAt(target);


        if (Input.touchCount>0 && !game.dragHandle.isDragging) {
            foreach(Touch touch in Input.touches) {
                if (EventSystem.current.IsPointerOverGameObject(touch.fingerId)) {
                    continue;
                }
                else {
                    if (touch.phase == TouchPhase.Moved) {
                        float yScalar = touch.deltaPosition.y / game.screenScale;
                        float xScalar = touch.deltaPosition.x / game.screenScale;
                        // Each finger's share is divided by the touch count, so fingers moving
                        // together add up to one finger's worth.
                        if (Input.touchCount == 1) {
                            height -= yScalar * rotationSpeed.y;
                        }
                        else {
                            forwardVel += yScalar / Input.touchCount;
                        }
                        sideVel += xScalar * rotationSpeed.x / Input.touchCount;
                    }
                }
            }

            if (Input.touchCount == 2 && !game.dragHandle.isDragging) {

                
                if (Input.touches[0].phase == TouchPhase.Began || Input.touches[1].phase == TouchPhase.Began) {
                    pinchStartDist = (Input.touches[0].position - Input.touches[1].position).magnitude;

                }
                float pinchDist = (Input.touches[0].position - Input.touches[1].position).magnitude;
                // The reference distance drifts toward the current one, so a held pinch stops
                // zooming. For example, start 200, current 100 and deltaTime 0.02 give 180 and
                // delta 1.8; with pinchScale 5, height grows 8% this frame.
                pinchStartDist = Mathf.Lerp(pinchStartDist, pinchDist, Time.deltaTime*10);
                float delta = pinchStartDist/pinchDist;
                height*=Mathf.Lerp(1, delta, Time.deltaTime*pinchScale);

            }
            // The limits are relative to the target's altitude and are applied only while
            // touching.
            height = Mathf.Clamp(height, (minHeight + target.transform.position.y), (maxHeight + target.transform.position.y));
        }

        Camera.main.nearClipPlane = height / 15;
        Camera.main.farClipPlane = height + 3000;
        // Cars scale with camera distance, 1 at 250 and never below 0.5.
        game.ScaleCars(Mathf.Max(0.5f, (transform.position - target.transform.position).magnitude / 250));

    }

    public void SetChaseCamera() {
        if (topCam) {
            // Height returns to default only when leaving top view, so chase-to-chase keeps the
            // user's zoom.
            height = defaultHeight + target.transform.position.y;
        }
        topCam = false;   
    }

    public void SetTopCamera() {


        // Points CamTarget at the top-camera bounds and starts at maximum height above them.
        CamTarget ct = target.GetComponent<CamTarget>();
        ct.target = ct.topCameraBounds;
        height = maxHeight + ct.topCameraBounds.position.y;
        topCam = true;

    }
    public void SetLoadCamera() {
        transform.position = loadPos;
        transform.rotation = Quaternion.Euler(loadDir);
    }
}
