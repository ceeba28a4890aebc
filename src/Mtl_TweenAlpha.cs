using UnityEngine;

public class Mtl_TweenAlpha : MonoBehaviour 
{
    Color OrgMtl_Color;
	// Use this for initialization
	void Start () {
        OrgMtl_Color = transform.renderer.material.color;
	}
	
	// Update is called once per frame
	void Update () {
        OrgMtl_Color.a -= Time.deltaTime;
        transform.renderer.material.color = OrgMtl_Color;
	}
}
