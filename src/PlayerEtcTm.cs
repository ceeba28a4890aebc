/*
 * Holds head and right-hand transforms and player objects for other scripts.
 */
using UnityEngine;

public class PlayerEtcTm : MonoBehaviour {
	public Transform[] TM_Head;
	public Transform[] TM_R_Hand;
	
	public GameObject[] Go_PlayerList;
}
