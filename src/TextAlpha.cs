/*
 * Fades the object's TextMesh by 0.8 alpha per second, so full opacity reaches zero after 1.25
 * seconds.
 */
using UnityEngine;

public class TextAlpha : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		Color color = transform.GetComponent<TextMesh>().color;
		
		color.a -= Time.deltaTime * 0.8f;
		
		transform.GetComponent<TextMesh>().color = color;
	}
}
