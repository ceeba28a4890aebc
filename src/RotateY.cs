/*
 * Spins the object about Y at Speed degrees per second; Start resets Time.timeScale to 1.
 */
using UnityEngine;

public class RotateY : MonoBehaviour {
	public float Speed = 10;
	
	// Use this for initialization
	void Start () {
		Time.timeScale = 1;
	}
	
	// Update is called once per frame
	void Update () {
		transform.Rotate(0,Speed * Time.deltaTime,0);
	}
}
