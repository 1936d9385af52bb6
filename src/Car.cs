/*
 * Places a race car on a Curvy spline from live timing data in its CarData. When cd.dirtyPos is
 * set, UpdateTimingData loads the surrounding sector positions and the time to the next sector.
 * Each Update then holds grid slots, handles pit-lane states on the pit spline, or interpolates
 * between sectors with LerpDataEstPos and eases the controller toward that estimate.
 * ForceLerpedPosition snaps straight to the estimate, UpdateCarData refreshes visibility, spline
 * and labels, and CompareTo orders cars by pos.
 */
using UnityEngine;
using System;
using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Controllers;
using UnityEngine.UI;

public class Car : MonoBehaviour, IComparable<Car> {
    private Game game;
  
    public float speed;
    public float topSpeed = 85;
    public float accel = 7.777f;
    public float brakeDecel = 2;
    public SplineController controller;
  
    public CarIcon icon;
    public Transform pointer;
    public CarButton btn;
    public CarSideButton sideBtn;
    public double totalMeters;

    public int currentLap;
    public int pos;
    public bool pitting;
    public bool stopped;
    public float pitPosition;
    public int dataIndex;
    public CarData cd;
    private bool hasInitPos;
    public float prevPos, lastPos, nextPos, nextNextPos;

    public float sectorDistance, sectorTTN, avgSectorSpeed;
    public double timeLast, timeNext, estTimeSinceLast;

    public float dataEstSectorPerc, dataEstPos, clampedPos;
    public int currentSectorIndex;
    private void Awake() {
        game = Game.instance;
        hasInitPos = false;
        controller = GetComponent<SplineController>();
        controller.Prepare();
    }
    void Start() {
        // Each car's box sits pitGap further back per id. For example, pitLength 400, pole 50, gap
        // 20 and id 3 give 290.
        pitPosition = game.trackInfo.pitLength - game.trackInfo.pitPolePosition - (game.trackInfo.pitGap * cd.id);
        ShowDebug(game.devMode);


    }

    private void CalcPitPosition() {
        pitPosition = game.trackInfo.pitLength - game.trackInfo.pitPolePosition - (game.trackInfo.pitGap * cd.id);
    }

    string c1, c2;
    void Update() {
        // The timing refresh runs before the stopped check, and UpdateTimingData itself returns
        // early while stopped.
        if (cd.dirtyPos) {
            UpdateTimingData();
        }
        if (stopped) {
            return;
        }
        if (game.comms.leaderboard.status == "W") {
            StartGridPos();
            return;
        }
        // The spline is chosen from last frame's pitting flag, and the switch below updates that
        // flag, so a lane change takes effect one frame later.
        controller.Spline = pitting ? game.pitSpline : game.raceSpline;
        switch (cd.is_in_pitlane) {
            case "P":

                pitting = true;
                CalcPitPosition();
                controller.AbsolutePosition = pitPosition;

                break;
            case "G":
                pitting = true;
                controller.AbsolutePosition = pitPosition;
                break;
            case "T":

                pitting = true;
                // Advances along the pit spline at 25 units a second.
                controller.AbsolutePosition += Time.deltaTime*25;
                break;
            default:
                pitting = false;
                LerpDataEstPos();
                // avgSectorSpeed is distance per second, so the target trails the clamped estimate
                // by about two seconds of travel.
                float posInFrontOfLastPass = clampedPos-(avgSectorSpeed * 2);
                controller.AbsolutePosition = Mathf.Repeat(controller.AbsolutePosition, game.trackInfo.length);
                if (!float.IsNaN(posInFrontOfLastPass) && !float.IsInfinity(posInFrontOfLastPass)) {
                    // Unwraps the target to within 0.3 laps of the controller across the line. For
                    // example, with length 5000, controller 4950 and target 30, the target becomes
                    // 5030, so the ease goes forward.
                    if ((controller.AbsolutePosition - posInFrontOfLastPass) > game.trackInfo.length * 0.3f) {
                        posInFrontOfLastPass += game.trackInfo.length;
                    }
                    if ((controller.AbsolutePosition - posInFrontOfLastPass) < -game.trackInfo.length * 0.3f) {
                        posInFrontOfLastPass -= game.trackInfo.length;
                    }
                }
                if (game.trackingMode == TrackingMode.Timing) {
                    if (pos > 1 && pos < 100 && (game.commsLoaded)) {
                        Car carAhead = game.cars[pos - 2];
                        float distance = (float)(carAhead.totalMeters - totalMeters);
                        // This branch applies when the car is within 5 of the car at index pos -
                        // 2, that car is not pitting, and this car is not past it and predicted to
                        // reach the next sector sooner. sectorTTN then grows by 0.5 * deltaTime
                        // per frame, slowing the estimate so it doesn't pass. Otherwise sectorTTN
                        // eases back toward the reported time.
                        if (distance < 5 && !carAhead.pitting && nextPos <= carAhead.nextPos && sectorTTN < carAhead.sectorTTN) {
                            sectorTTN *= 1 + Time.deltaTime*0.5f;

                        }
                        else {
                            sectorTTN = Mathf.Lerp(sectorTTN, cd.time_to_next*game.comms.leaderboard.time_next_multiplier, Time.deltaTime * 0.3f);
                        }
                    }
                    // The controller only moves forward here and waits rather than reversing.
                    if (posInFrontOfLastPass > controller.AbsolutePosition) {
                        controller.AbsolutePosition = Mathf.Lerp(controller.AbsolutePosition, posInFrontOfLastPass, Time.deltaTime);
                    }
                    
                }
                else {

                    controller.AbsolutePosition = Mathf.Repeat(dataEstPos, game.trackInfo.length);

                }
                if (game.devMode) {
                    float ptrDist = Mathf.Clamp(dataEstPos - controller.AbsolutePosition, -5000, 5000);
                    pointer.localScale = new Vector3(5, 5, ptrDist);
                }
                // Lap count plus clamped position, compared above to find the gap to the car
                // ahead.
                totalMeters = (cd.current_lap * game.trackInfo.length) + clampedPos;

                break;
        }

    }
    
    //new timing
    public void UpdateTimingData() {
        // Cleared first so rejected packets are consumed rather than retried every frame.
        cd.dirtyPos = false;
        
        if (stopped) {
            return;
        }
        if (double.IsNaN(cd.time_to_next) || cd.time_to_next == 0) {
            cd.dirtyPos = false;
            return;
        }
        if (double.IsNaN(cd.last_pass_tod) || cd.last_pass_tod == 0) {
            cd.dirtyPos = false;
            return;
        }
        // The sector index is microsector minus 3, and one entry before and two after are read, so
        // index + 2 must lie inside sectorPositions. For example, 600 m in 12 s gives
        // avgSectorSpeed 50.
        if(cd.last_pass_microsector > 3) {
            currentSectorIndex = cd.last_pass_microsector - 3;
            prevPos = game.trackInfo.sectorPositions[currentSectorIndex - 1];
            lastPos = game.trackInfo.sectorPositions[currentSectorIndex];
            nextPos = game.trackInfo.sectorPositions[currentSectorIndex + 1];
            nextNextPos = game.trackInfo.sectorPositions[currentSectorIndex + 2];
            sectorTTN = cd.time_to_next;
            sectorDistance = nextPos - lastPos;
            avgSectorSpeed = sectorDistance / sectorTTN;
            timeLast = cd.last_pass_tod;
            timeNext = timeLast + cd.time_to_next;
        }
    }

    public void LerpDataEstPos() {
        estTimeSinceLast = (game.estimatedTod - timeLast);
        dataEstSectorPerc = (float)(estTimeSinceLast / (sectorTTN));

        // Unclamped, so fractions past 1 extrapolate beyond nextPos. For example, last 1000, next
        // 1600 and 6 of 12 s give 1300.
        dataEstPos = Mathf.LerpUnclamped(lastPos, nextPos, dataEstSectorPerc);
        if (float.IsNaN(dataEstPos) || dataEstPos == Mathf.Infinity || dataEstPos == Mathf.NegativeInfinity) { 
            Hide();
            dataEstPos = 0;

        }
        // The upper bound grows with packet silence, capped at 10 s. For example, next 1600, speed
        // 50 and 4 s silent give 1750.
        clampedPos = Mathf.Clamp(dataEstPos, lastPos, nextPos + 50 + (avgSectorSpeed * 0.5f * Mathf.Min(game.timeSinceLastPacket, 10)));
        return;
    }
    //end new timing
    public int CompareTo(Car other) {
        // Non-null sorts after null; otherwise ascending pos.
        if (other == null) {
            return 1;
        }
        return pos - other.pos;
    }

    public void StartGridPos() {
        game = Game.instance;
        if (game != null && game.trackInfo != null && controller != null && game.comms.leaderboard.status == "W") {
            float gridPos = pos;
            if (gridPos > 100) {
                gridPos -= 100;
            }
            // Slots step back by startingGap from pole, and adding a lap keeps slots behind zero
            // positive. For example, pole 200, gap 8 and pos 3 give 176 plus length.
            controller.AbsolutePosition = (game.trackInfo.polePosition - (gridPos * game.trackInfo.startingGap)) + game.trackInfo.length;
        }
        else {
            Debug.Log("something was null in car.setStartpos");
        }
    }

    public void ForceLerpedPosition() {
        game = Game.instance;
        UpdateCarData();
        if (game.comms.leaderboard.status == "W") {
            controller.Spline = game.trackInfo.raceSpline;
            StartGridPos();
            return;
            
        }
        // Pitting cars park at their box with both look-ahead positions pinned there.
        if (pitting) {
            controller.Spline = game.trackInfo.pitSpline;
            controller.AbsolutePosition = pitPosition;
            nextPos = pitPosition;
            nextNextPos = pitPosition;
        }
        else {
            controller.Spline = game.trackInfo.raceSpline;
            UpdateTimingData();
            LerpDataEstPos();
            // Unlike Update, this snaps to the clamped estimate without the two-second trail.
            float posInFrontOfLastPass = clampedPos;
            if (!float.IsNaN(posInFrontOfLastPass) && !float.IsInfinity(posInFrontOfLastPass)) {
                if ((controller.AbsolutePosition - posInFrontOfLastPass) > game.trackInfo.length * 0.3f) {
                    posInFrontOfLastPass += game.trackInfo.length;
                }
                if ((controller.AbsolutePosition - posInFrontOfLastPass) < -game.trackInfo.length * 0.3f) {
                    posInFrontOfLastPass -= game.trackInfo.length;
                }
            }
            posInFrontOfLastPass = Mathf.Repeat(posInFrontOfLastPass, game.trackInfo.length);
            if (!controller.IsInitialized) {
                // Before initialization the controller takes a 0 to 1 fraction of the lap instead
                // of a distance.
                controller.InitialPosition = posInFrontOfLastPass / game.trackInfo.length;
            }
            else {
                controller.AbsolutePosition = posInFrontOfLastPass;
                
            }
            speed = avgSectorSpeed;
        }
    }

    public void Hide() {
        stopped = true;
        icon.gameObject.SetActive(false);
        
    }

    public void Show() {
        stopped = false;
        icon.gameObject.SetActive(true);

    }

    public void ShowDebug(bool active) {
        icon.console.gameObject.SetActive(active);
        pointer.gameObject.SetActive(active);
    }

    public void HideDebug() {
        icon.console.gameObject.SetActive(false);
        pointer.gameObject.SetActive(false);
    }

    public void UpdateCarData() {
        // "S" hides the car and skips the rest, "A" shows it, and other statuses leave visibility
        // unchanged.
        if (cd.status == "S") {
            Hide();
            return;
        }
        if (cd.status == "A") {
            Show();
        }

        // Any pit-lane value other than a single space counts as pitting.
        pitting = !(cd.is_in_pitlane == " ");
        if (pitting) {
            controller.Spline = game.trackInfo.pitSpline;
        }
        else {
            controller.Spline = game.trackInfo.raceSpline;
        }
        
        if (btn != null) {
            btn.tfCode[0].text = cd.code;
            btn.tfCode[1].text = cd.code;
            btn.tfCode[2].text = cd.code;
        }
        
        icon.tfDriver.text = cd.code;
    }

    #region Driver overrides
    public void Brake(float amount) {
        speed -= Time.deltaTime * brakeDecel * amount;
        speed = Mathf.Clamp(speed, 0, topSpeed);
    }


    public void Accel(float amount) {
        // Gain falls off as speed nears top speed.
        float accelNormalized = 1 - speed / topSpeed;
        // For example, topSpeed 85 at speed 42.5 gains half the full rate.
        speed += (Time.deltaTime * accel * amount * accelNormalized);
        speed = Mathf.Clamp(speed, 0, topSpeed);
    }
    #endregion

    #region stringFormat helpers
    string sNum(float n) {
        // One decimal with group separators; the int overload also prints ".0".
        return n.ToString("N1");
    }
    string sNum(int n) {
        return n.ToString("N1");
    }
    string sNum(double n) {
        return n.ToString("N1");
    }
    #endregion
}
