/*
 * Records each bone's local position at start; Change then blends every bone between that position
 * and its ChangeBone entry.
 */
using UnityEngine;

public class changePosition : MonoBehaviour {
	public GameObject[] Bone;
	public Vector3[] ChangeBone;

	private Vector3[] originalPos;

	 
	void Start() {
	originalPos = new Vector3[Bone.Length];

	for(int i= 0 ; i<originalPos.Length; i++) {

	originalPos[i] =  Bone[i].transform.localPosition;
	}
}



	void Update () {
	
	}

	 public void Change ( float n) { 

	for(int i= 0 ; i<Bone.Length; i++) {
	// n=0 restores the start position, n=1 gives ChangeBone[i], and n=0.5 lands halfway.
	Bone[i].transform.localPosition = Vector3.Lerp(originalPos[i], ChangeBone[i] , n);
	}
	
	}

}
