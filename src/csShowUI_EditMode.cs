/*
 * Component with no behavior; both Unity callbacks are empty.
 */
using UnityEngine;


public class csShowUI_EditMode : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
