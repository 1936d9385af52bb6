/*
 * Connects the scene to a Firebase Realtime Database and feeds race timing into a leaderboard.
 * Start checks Firebase dependencies and tries to repair them if needed, then InitializeFirebase
 * loads the "td" node into a new LeaderboardData. Once that load succeeds, it registers with Game
 * and loads the championship node "pts" and the two per-lap chart nodes. The championship load
 * then subscribes to child events on "td", so later changes flow into the leaderboard. Shutdown
 * removes those handlers, and Restart reruns the whole load.
 */
using System;
using System.Collections.Generic;
using Firebase;
using Firebase.Database;
using Firebase.Unity.Editor;
using UnityEngine;
using UnityEngine.UI;

public class CommsHandler : MonoBehaviour {
    private Game game;
    public string databaseId;
    public string user;
    public string pass;
    public LeaderboardData leaderboard;
    public ChampionshipHandler championship;
    public Text connectionConsole;
    /// <summary>
    /// Becomes true only after the timing snapshot has built the leaderboard. Restart does nothing
    /// while it is false.
    /// </summary>
    public bool hasValues;
    Firebase.Database.DatabaseReference timingData;
    Firebase.Database.DatabaseReference champData;
    Firebase.Database.DatabaseReference gtlatclData;
    Firebase.Database.DatabaseReference llptmData;

    Firebase.DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableOther;
    void Start() {
        game = Game.instance;
        hasValues = false;
        dependencyStatus = FirebaseApp.CheckDependencies();
        if (dependencyStatus != Firebase.DependencyStatus.Available) {
            // The continuation checks the dependencies again after the repair, and initializes
            // only if they are now available.
            FirebaseApp.FixDependenciesAsync().ContinueWith(task => {
                dependencyStatus = FirebaseApp.CheckDependencies();
                if (dependencyStatus == Firebase.DependencyStatus.Available) {
                    InitializeFirebase();
                } else {
                    Debug.LogError("Could not resolve all Firebase dependencies: " + dependencyStatus);
                }
            });
        } else {
            InitializeFirebase();
        }
    }

    private void InitializeFirebase() {
        FirebaseApp app = FirebaseApp.DefaultInstance;
        FirebaseEditorExtensions.SetEditorDatabaseUrl(app, "https://" + databaseId + ".firebaseio.com/");
        timingData = FirebaseDatabase.DefaultInstance.GetReference("td");
        timingData.GetValueAsync().ContinueWith(task => {
            if (task.IsFaulted) {
                Debug.LogError("Could not load timing data: " + task.Exception.GetBaseException().Message);
            } else if (task.IsCompleted) {
                // A new leaderboard replaces the old one on each load. The chart loads index
                // leaderboard.cars, so they are started only after this line.
                leaderboard = new LeaderboardData(task.Result, this);
                hasValues = true;
                game.RegisterComms();
                InitChampionshipData();
                InitChartData();
            }
        });
    }

    public void InitChartData()
    {
        InitgtlatclChartData();
        InitllptmChartData();
    }

    void InitllptmChartData()
    {
        llptmData = FirebaseDatabase.DefaultInstance.GetReference("llptm");
        llptmData.GetValueAsync().ContinueWith(task => {
            if (task.IsFaulted) {
                Debug.LogError("Could not load llptm chart data: " + task.Exception.GetBaseException().Message);
            } else if (task.IsCompleted) {
                DataSnapshot snapshot = task.Result;
                foreach (KeyValuePair<string, object> entry in snapshot.Value as Dictionary<string, object>)
                {
                    // A key such as "3_llptm_12" splits into "3" and "12", giving car index 2
                    // (positions are 1-based) and lap 12. A key without the separator or with
                    // non-integer parts makes the parsing throw.
                    string[] result =entry.Key.Split(new string[] { "_llptm_" }, StringSplitOptions.None);
                    int carPos = int.Parse(result[0]);
                    int lapNo = int.Parse(result[1]);
                    Debug.Log(leaderboard.cars);
                    leaderboard.cars[carPos-1].llptm[lapNo] = System.Convert.ToSingle(entry.Value);
                }
            }
        });
    }

    void InitgtlatclChartData()
{
        gtlatclData = FirebaseDatabase.DefaultInstance.GetReference("gtlatcl");
        gtlatclData.GetValueAsync().ContinueWith(task => {
            if (task.IsFaulted) {
                Debug.LogError("Could not load gtlatcl chart data: " + task.Exception.GetBaseException().Message);
            } else if (task.IsCompleted) {
                DataSnapshot snapshot = task.Result;
                foreach (KeyValuePair<string, object> entry in snapshot.Value as Dictionary<string, object>)
                {
                    // The separator here is "_gtatcl_", so a key such as "1_gtatcl_5" writes car
                    // index 0, lap 5.
                    string[] result =entry.Key.Split(new string[] { "_gtatcl_" }, StringSplitOptions.None);
                    int carPos = int.Parse(result[0]);
                    int lapNo = int.Parse(result[1]);
                    Debug.Log(leaderboard.cars);
                    leaderboard.cars[carPos-1].gtlatcl[lapNo] = System.Convert.ToSingle(entry.Value);
                }
            }
        });
    }

    private void InitChampionshipData() {
        champData = FirebaseDatabase.DefaultInstance.GetReference("pts");
        champData.GetValueAsync().ContinueWith(task => {
            if (task.IsFaulted) {
                Debug.LogError("Could not load championship data: " + task.Exception.GetBaseException().Message);
            } else if (task.IsCompleted) {
                DataSnapshot snapshot = task.Result;
                championship.ParseData(snapshot);
            }
            // This runs whether the championship load failed or succeeded, so live updates start
            // even without championship data.
            InitListeners();
        });
    }


    private void InitListeners() {
        // The handlers attach only after the first snapshot has built the leaderboard that they
        // update.
        timingData.ChildChanged += ChildChanged;
        timingData.ChildAdded += ChildAdded;
    }

    void ChildChanged(object sender, ChildChangedEventArgs e) {
        // Both chart nodes are reloaded on every change, before the error check, so charts refresh
        // even when the event reports an error.
        Game.instance.comms.InitChartData();
        if (e.DatabaseError != null) {
            Debug.LogError(e.DatabaseError.Message);
            return;
        }
        leaderboard.UpdateData(e.Snapshot);
    }
    /// <summary>
    /// Added children update the leaderboard without reloading the charts.
    /// </summary>
    void ChildAdded(object sender, ChildChangedEventArgs e) {
        if (e.DatabaseError != null) {
            Debug.LogError(e.DatabaseError.Message);
            return;
        }
        leaderboard.UpdateData(e.Snapshot);
    }

    public void UpdateRaceStatus(string status) {
        game.tfStatus.text = status;
    }

    public void Shutdown() {
        timingData.ChildChanged -= ChildChanged;
        timingData.ChildAdded -= ChildAdded;
    }

    /// <summary>
    /// This shows the connecting panel, clears hasValues and reloads all data. hasValues is true
    /// again only after the new timing snapshot arrives.
    /// </summary>
    public void Restart() {
        if (hasValues) {
            game.panelConnecting.SetActive(true);
            hasValues = false;
            InitializeFirebase();
        }
    }
}
