/*
 * Maps short track codes to fixed integer indices through a static lookup that the static
 * constructor fills once.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneList {
	private static Dictionary<string, int> trackIds;
	public SceneList () {
		// constructor
	}

	public static int GetIndex(string code){
		if(trackIds.ContainsKey(code)){
			return trackIds[code];
		}else{
			// Any code not in the table gives 0, which is below the table's range of 1 to 16.
			return 0;
		}
	}

	static SceneList(){
		trackIds = new Dictionary<string, int> {
			{"ADEL", 1},
			{"APGP", 2},
			{"SYMM", 3},
			{"PHIL", 4},
			{"BARB", 5},
			{"WIN", 6},
			{"HIDV", 7},
			{"TVSC", 8},
			{"QRI", 9},
			{"SMP", 10},
			{"SAN", 11},
			{"MOUN", 12},
			{"SPSC", 13},
			{"PPR", 14},
			{"NCSC", 15},
			{"TBIC", 16},
		};
	}





}
