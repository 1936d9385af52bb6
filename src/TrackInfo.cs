/*
 * Holds a track's layout and timing data, and registers itself with the game on Start if a game
 * instance exists. The parse methods turn key/value tables into pole, pit and sector positions and
 * into default sector times with their ratios, which GetSectorTime then reads.
 */
using UnityEngine;
using FluffyUnderware.Curvy;

public class TrackInfo : MonoBehaviour {
	public string trackName;
	public float length;
	public float pitLength;
	public CurvySpline raceSpline;
	public CurvySpline pitSpline;
	public float polePosition; //start/finish
	public float pitPolePosition; //start/finish
	public float pitEntry;
	public float pitExit;
	public float pitMain;
	public float startingGap = 7.5f;
	public float pitGap = 6.6f;
	public int totalLaps;
	public Collider ground;
    public Transform cameraBounds;
    public float[] sectorPositions;
    public float[] sectorDefaultTimes;
    public float[] sectorDefaultTimeRatios;

  void Start(){
    if(Game.instance != null)
    Game.instance.RegisterScene (this);
  }

  public float GetSectorTime(int i){
    if (i == 0) {
      // Index 0 reads the last slot, and any other index i reads slot i-4, matching how
      // ParseSectorTimes stores its keys.
      return sectorDefaultTimes [sectorDefaultTimes.Length-1];
    } else {
      return sectorDefaultTimes [i - 4];
    }
  }

  public void ParseSectorLengths(System.Collections.Generic.Dictionary<string, float>data){
    sectorPositions = new float[data.Count];
    sectorPositions [0] = 0;
    foreach (System.Collections.Generic.KeyValuePair<string, float> kvp in data) {
      switch (kvp.Key) {
      case "0":
        polePosition = kvp.Value;
        break;
      case "1":
        pitEntry = kvp.Value;
        break;
      case "2":
        pitMain = kvp.Value;
        break;
      case "3":
        pitExit = kvp.Value;
        break;
      case"ttl":
        sectorPositions[data.Count-3] = kvp.Value;
        break;
      default:
        int i;
        int.TryParse (kvp.Key, out i);
        sectorPositions [i-3] = kvp.Value;
        break;
      }
    }
    // The last two slots repeat sector positions 1 and 2, moved one lap length further on.
    sectorPositions [data.Count - 2] = sectorPositions [1] + length;
    sectorPositions [data.Count - 1] = sectorPositions [2] + length;
  }
  public void ParseSectorTimes(System.Collections.Generic.Dictionary<string, float> data){
    sectorDefaultTimes = new float[data.Count];
    sectorDefaultTimeRatios = new float[data.Count];
    foreach (System.Collections.Generic.KeyValuePair<string, float> kvp in data) {
      switch (kvp.Key) {
      case "0":
        // Key 0 goes to the last slot and key k to slot k-4, so keys 0, 4, 5 and 6 fill slots 3,
        // 0, 1 and 2.
        sectorDefaultTimes [data.Count - 1] = kvp.Value;
        break;
      default:
        int i;
        int.TryParse (kvp.Key, out i);
        sectorDefaultTimes [i - 4] = kvp.Value;
        break;
      }
    }
    for (int i = 0; i < sectorDefaultTimes.Length; i++) {
      // Each ratio divides a sector time by the next one, and the last slot wraps round to slot 0.
      sectorDefaultTimeRatios [i] = sectorDefaultTimes [i] / sectorDefaultTimes [(i + 1) % sectorDefaultTimes.Length];
    }
  }
}
