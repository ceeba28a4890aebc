/*
 * Shows the video ad button each time the object is enabled, but only if csStart reports the ad as
 * available, and plays the ad when asked.
 */
using UnityEngine;
using TapjoyUnity;


public class btn_TapJoyVideo : MonoBehaviour {
    
    public GameObject Btn;
    bool bAd = true;


	// Use this for initialization
	void Start () {

	}

    // Update is called once per frame
    void Update()
    {

	}

    void OnEnable() 
    {
        // Asks Tapjoy for the currency balance on every enable.
        Tapjoy.GetCurrencyBalance();

        if (csStart.Instance.ReadAd(csStart.AD.tapjoyVideo))
        {
            Btn.SetActive(true);
        }
        else
        {
            Btn.SetActive(false);
        }
    }

   public void ShowVideo()
    {
        if (csStart.Instance.ReadAd(csStart.AD.tapjoyVideo))
        {
            csStart.Instance.ShowAd(csStart.AD.tapjoyVideo);
            // The button hides either way once used, so one press shows at most one ad.
            Btn.SetActive(false);
            return;
        }
        else
        {
            Btn.SetActive(false);
            return;
        }

    }

}
