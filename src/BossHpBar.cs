/*
 * Each frame fills the bar to the share of Mob.HP that GetHp reports, for example 50 of 200 gives
 * 0.25. At zero it hides the bar and moves it 1000 units up.
 */
using UnityEngine;

public class BossHpBar : MonoBehaviour 
{
	public UISprite Bar;
	public Monster Mob;

	// Update is called once per frame
	void Update ()
    {
        ui_hpUpdage();
    }

    void ui_hpUpdage()
    {
		float fill = 1f / Mob.HP * Mob.GetHp ();

		Bar.fillAmount = fill;
		
		if (fill <= 0) {
			gameObject.SetActive(false);
			transform.Translate(0, 1000f, 0);
		}
    }
}
