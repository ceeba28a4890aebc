/*
 * Lets each activation of this box hit a monster only once. A collider tagged "MOB" that is not
 * already in the hit list gets Damage with the stored power and effect number, the box
 * deactivates, and the monster is recorded. SetAttackInfo sets new values and empties the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackBox : MonoBehaviour
{
    private int power = 1;
    private float deley = 0f;
    public int FxNum = 0;

    private List<GameObject> attackMobs = new List<GameObject>();

    // Use this for initialization
    void Start()
    {
        
    }
    
    // Update is called once per frame
    void Update()
    {
        
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.tag == "MOB")
        {
            if (attackMobs.IndexOf(col.gameObject) == -1)
            {
                Debug.Log(col.name + " : ATTACK");

                col.GetComponent<Monster>().Damage(power, gameObject, FxNum);

                // Once it is inactive, the box gets no more trigger events until something
                // re-enables it.
                gameObject.SetActive(false);

                attackMobs.Add(col.gameObject);
            }
        }
    }

    public void SetAttackInfo(int _power, float _deley)
    {
        power = _power;
        deley = _deley;

        attackMobs.Clear();
    }
}
