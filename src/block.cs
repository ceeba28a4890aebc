/*
 * Hides the SelectLine object when this component starts.
 */
using UnityEngine;

public class block : MonoBehaviour {
	public GameObject SelectLine;
	// Use this for initialization
	void Start () {
		SelectLine.SetActive (false);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
