/*
 * Holds one public integer, Num, for other scripts to set and read.
 */
using UnityEngine;

public class NetObjectNumber : MonoBehaviour {
	public int Num;
	
	
}
