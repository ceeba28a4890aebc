/*
 * Each frame points the object at the game camera's y and z while keeping its own x, so it never
 * turns sideways.
 */
using UnityEngine;


public class Billboard : MonoBehaviour
{
    public GameObject Camera;

    void Start()
    {
        Camera = Manager.Instance.GameCamera;
    }

    void Update()
    {
        Vector3 camPos = new Vector3(transform.position.x, Camera.transform.position.y, Camera.transform.position.z);
        transform.LookAt(camPos);
    }
}
