using UnityEngine;

public class DestroyTime : MonoBehaviour 
{
    public float LifeTime = 0;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        LifeTime -= Time.deltaTime;

        if (LifeTime < 0f)
        {
            Destroy(gameObject);
        }
	}
}
