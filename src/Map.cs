/*
 * Defines a component whose Start and Update hooks are both empty.
 */
using UnityEngine;

public class Map : MonoBehaviour {

    void Start () {
	
	}
	
	void Update () {
	
	}
}
