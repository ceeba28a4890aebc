/*
 * Copies the target's position every frame. Enabling clears the target, so it must be assigned
 * again after each activation.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour 
{
    public Transform TM_FollowTarget;

	// Update is called once per frame
	void Update()
    {
        if (TM_FollowTarget == null)
        {
            return;
        }

        transform.position = TM_FollowTarget.position;
	}

    void OnEnable()
    {
        TM_FollowTarget = null;
    }
}
