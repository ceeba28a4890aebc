/*
 * Pins the object to its parent each frame by zeroing its local position, then in LateUpdate
 * restores the world x or y recorded in Start when x or y is set.
 */
using UnityEngine;

public class csPostionFreeze : MonoBehaviour {
    public bool x, y;
	Vector3 startPos ;	
	// Use this for initialization
	void Start () {

        startPos = this.transform.position;
	
	}
	
	// Update is called once per frame
	void Update () {

        // Update runs before LateUpdate, so the axis lock works on the reset position.
        this.transform.localPosition = new Vector3(0,0,0);
	}

    void LateUpdate()
    {
        Vector3 pos = this.transform.position;
        if (x)
        {
            if (this.transform.position.x != startPos.x)
            {
                pos.x = startPos.x;
            }
        }
        if (y)
        {
            if (this.transform.position.y != startPos.y)
            {
                pos.y = startPos.y;
            }
        }

        this.transform.position = pos;
    }
}
