/*
 * Forwards each NGUI press and release to the method named MethodName on Target.
 */
using UnityEngine;

public class UIPress : MonoBehaviour
{
    public GameObject Target;
    public string MethodName;

	void Start ()
    {
	}
	
	void Update ()
    {
	}

    void OnPress(bool pressed)
    {
        Target.SendMessage(MethodName, pressed);
    }
}
