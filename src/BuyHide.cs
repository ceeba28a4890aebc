using UnityEngine;

public class BuyHide : MonoBehaviour 
{

    void Start()
    {

    }

	// Update is called once per frame
	void Update () 
    {
	
	}

    void OnEnable()
    {
        if (csKey.GetBuyBag() == 2)
        {
            gameObject.SetActive(false);
        }
    }
}
