/*
 * Resets the time scale to normal speed when its object starts.
 */
using UnityEngine;

 
public class TimesScale : MonoBehaviour
{

	void Start ()
    {
        Time.timeScale = 1;
	}
	
    void Update()
    {

    }
}
