/*
 * Serializable pair of a sector identifier and its distance value.
 */
using UnityEngine;

[System.Serializable]
public class SectorData {
	public string id;
	public float dist;
}
