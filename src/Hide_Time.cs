/*
 * Deactivates the object once it has been enabled for longer than Deley seconds, detaching it from
 * any parent first. OnEnable and Show reset the timer, so the same object can be shown again.
 */
using UnityEngine;

public class Hide_Time : MonoBehaviour
{
    public float spawnTime = 0f;

    public float Deley = 1f;

    void OnEnable()
    {
        spawnTime = 0f;
    }
    
    void Update()
    {
        spawnTime += Time.deltaTime;
        
        if (spawnTime > Deley)
        {
            Hide();
        }
    }

    public void Show()
    {
        spawnTime = 0f;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        if (transform.parent != null)
        {
            transform.parent = null;
        }

        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        Debug.Log(gameObject.name + " destroy");
    }
}
