/*
 * When it spawns, a debuff area merges into an existing DEBUFF-tagged area of the same Type
 * instead of stacking with it.
 */
using UnityEngine;

public class Debuff : MonoBehaviour {
	public GameObject fx_obj;
	public TYPE Type; public enum TYPE    {
		Ice_slow, slow, full
	}
	void Start () {
		Combine();
	}
	void Update () {
	
	}
	void Combine(){
		
		foreach(GameObject go in GameObject.FindGameObjectsWithTag("DEBUFF")){
			if(go.GetComponent<Debuff>().Type == Type && go != gameObject){
				float distance = Vector3.Distance(go.transform.position,transform.position);
				float fx_size = go.GetComponent<Debuff>().fx_obj.transform.localScale.x;
				
				// With another area scaled 2, a new one within 1.5 units is removed and the old
				// one grows by 0.2; at scale 3 or more it stops growing and the new one is only
				// removed after 0.1 s.
				if(distance < fx_size-0.5f){
					if(fx_size >=3){
						Destroy(gameObject,0.1f);
						return;
					}else{
						Destroy(gameObject);
						go.GetComponent<Debuff>().fx_obj.transform.localScale = go.GetComponent<Debuff>().fx_obj.transform.localScale + new Vector3(0.2f,0.2f,0.2f);
						return;
					}
				}
			}
		}
	}
}
