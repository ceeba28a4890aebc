/*
 * Moves the object every frame by a constant local velocity and, when Rotate is set, blends its
 * rotation over time seconds.
 */
using UnityEngine;

public class csPostionMove : MonoBehaviour
    
    
{
    public float pos_x, pos_y, pos_z ,time;
    float t;
    public bool Rotate;

    public Vector2 rotation_x = new Vector2(0, 0);
    public Vector2 rotation_y = new Vector2(0, 0);
    public Vector2 rotation_z = new Vector2(0, 0);	

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        transform.Translate(pos_x * Time.deltaTime, pos_y * Time.deltaTime, pos_z * Time.deltaTime);
        if (!Rotate)
        {
            return;
        }
        // t grows by deltaTime/time each frame, so with time=2 it reaches 1 after two seconds.
        // Mathf.Lerp clamps t, so the angles then hold at the second components.
        t += Time.deltaTime / time;
        float rotate_x = Mathf.Lerp(rotation_x[0], rotation_x[1], t);
        float rotate_y = Mathf.Lerp(rotation_y[0], rotation_y[1], t);
        float rotate_z = Mathf.Lerp(rotation_z[0], rotation_z[1], t);

        transform.eulerAngles = new Vector3(rotate_x, rotate_y, rotate_z);

	}
}
