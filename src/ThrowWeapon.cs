/*
 * Moves a thrown projectile each frame and makes it explode on contact or on arrival, hurting
 * whichever side TargetType names. Start sets the facing. Update then picks one flight mode,
 * checked in the order bGo, bFollow, then homing on Target or TargetPos. Both contact in
 * OnTriggerStay and arrival lead into Boom, which damages every object with the opposing tag
 * within AttackArea. The private bBoom flag stops Boom from repeating, and once it is set the
 * object is destroyed 0.05 seconds later.
 */
using UnityEngine;

public class ThrowWeapon : MonoBehaviour
{
    public GameObject Target;
    public float ThrowSpeed = 7f;
    public float AttackArea = 0.5f;
    public int Power = 1;
    public enum TARGETTYPE { player, mob, }
    public TARGETTYPE TargetType = TARGETTYPE.mob;
    public Transform WeaponPoint;
    public GameObject Weapon;
    public Vector3 TargetPos;
    public FX.LIST DeathSpawnFX;
    public Animation Ani;
    public bool bGuid;
    public bool bGo;
    public bool bFollow;
    public bool bCri;
    public bool bFinish;
    public bool  Slow;
    /// <summary>
    /// Boom sets this once the projectile is spent, and both Boom and OnTriggerStay return early
    /// while it is true, so damage is applied only once.
    /// </summary>
    bool bBoom;
    public bool Look;
    public int FxNum;
    void Start()
    {
        if (TargetType == TARGETTYPE.mob)
        {
            // A finishing throw faces along the line to TargetPos; scaling by speed and deltaTime
            // only moves the aim point, not the direction.
            if (bFinish)
            {
                Vector3 GoVec = Vector3.Normalize(TargetPos - transform.position) * ThrowSpeed;
                transform.LookAt(transform.position + (GoVec * Time.deltaTime));
            }
            else
            {
                if (Target != null)
                {
                    transform.LookAt(Target.transform);
                }
            }
           
        }
        else if (TargetType == TARGETTYPE.player)
        {
        }
        // This runs after the turns above, so it overrides them. Copying the projectile's own
        // height into the aim point keeps the turn around the vertical axis only.
        if (Look ) 
        {
            Vector3 lookPos = TargetPos;
            lookPos.y = transform.position.y;
            transform.LookAt(lookPos);
         
        }
        // A finishing throw always flies straight at TargetPos, whatever bGo was set to.
        if (bFinish) 
        {
            bGo = true;
        }
    }
    void OnDestroy() 
    {
        // Following projectiles spawn DeathSpawnFX whenever the object is destroyed, in addition
        // to any effect spawned by Boom.
        if (bFollow) 
        {
            FX.Instance.Play(transform.position, DeathSpawnFX);
        }
    }
    void Update()
    {
        if (TargetType == TARGETTYPE.mob)
        {
            // Straight flight re-aims at TargetPos every frame at ThrowSpeed units per second. In
            // mob mode it explodes only through OnTriggerStay; within a step of TargetPos it is gone.
            if (bGo)
            {
                Vector3 GoVec = Vector3.Normalize(TargetPos - transform.position) * ThrowSpeed;
                transform.position += (GoVec * Time.deltaTime);
                if (Vector3.Distance(TargetPos, transform.position) < ThrowSpeed * Time.deltaTime)
                    Destroy(gameObject);
            }
            else if (bFollow) 
            {
                // Slerp by deltaTime*10 turns about a sixth of the remaining angle per frame at 60
                // fps. The projectile then moves forward at a fixed 10 units per second, not at
                // ThrowSpeed.
                Quaternion targetRotation = Quaternion.LookRotation(Player.Instance.transform.position - transform.position, new Vector3(0,1,0));
                transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * 10);

                transform.Translate(0, 0, 10 * Time.deltaTime);
            }
            else if (Target != null && Target.GetComponent<Monster>().GetHp() > 0)
            {
                // It homes on the live Target while that monster's HP is above 0. Once the target
                // is null or dead, the else branch removes the projectile shortly after.
                Vector3 GoVec = Vector3.Normalize(Target.transform.position - transform.position) * ThrowSpeed;
                transform.position += (GoVec * Time.deltaTime);

                // A deactivated target ends the flight at once, with no Boom and no effect.
                if (!Target.activeSelf)
                {
                    Destroy(gameObject);
                    return;
                }
            }
            else
            {
                Destroy(gameObject, 0.05f);
            }
        }
        else if (TargetType == TARGETTYPE.player)
        {

            if (bGo)
            {
                
                
                // It flies along its own forward axis, so the heading comes from the prefab or
                // from Look in Start.
                transform.Translate(0f, 0,  ThrowSpeed * Time.deltaTime);
               
            }
            else if (bFollow)
            {
                Quaternion targetRotation = Quaternion.LookRotation(Player.Instance.transform.position - transform.position, new Vector3(0, 1, 0));
                transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * 10);
                transform.Translate(0f, 0, ThrowSpeed  * Time.deltaTime);
            }
            else
            {
                Vector3 GoVec = Vector3.Normalize(TargetPos - transform.position) * ThrowSpeed;
                transform.position += (GoVec * Time.deltaTime);

                // Getting within 0.1 units of TargetPos counts as a hit, even without collider
                // contact.
                if (Vector3.Distance(TargetPos, transform.position) < 0.1f)
                {


                    Boom();
                }
            }
        }
    }
    void Boom()
    {

        if (bBoom)
        {
            return;
           
        }

        // bSpent decides whether the projectile is spent: in mob mode only when a monster was in
        // range, in player mode always.
        bool bSpent = false;
        if (TargetType == TARGETTYPE.mob)
        {
            GameObject[] Team = GameObject.FindGameObjectsWithTag("MOB");
            foreach (GameObject go in Team)
            {
                float fDis = Vector3.Distance(go.transform.position, transform.position);
                if (fDis < AttackArea)
                {
                    Monster m = go.GetComponent<Monster>();
                    m.Damage(Power,null, FxNum);

                    // The critical effect is shown on the first monster hit only, then cleared.
                    if (bCri)
                    {
                        FX.Instance.Hight_Spawn(go.transform.position, "fx_flyMonster01_Cri");
                        bCri = false;
                    }

                    // Each monster hit by a finishing throw shakes the camera and triples that
                    // monster's DamageMoveValue.
                    if (bFinish) 
                    {
                        Manager.Instance.OnCameraShake(0.2f, 0.8f);
                        m.DamageMoveValue *= 3;
                    }
                    bSpent = true;
                  
                }
            }
        }
        else if (TargetType == TARGETTYPE.player)
        {
            GameObject[] Team = GameObject.FindGameObjectsWithTag("USER");
            foreach (GameObject go in Team)
            {
                float fDis = Vector3.Distance(go.transform.position, transform.position);
                if (fDis < AttackArea)
                {
                    Debug.Log("hit");
                    // USER-tagged objects are either Player or Partner, and each takes Power with
                    // a second argument of 0.
                    if (go.GetComponent<Player>() != null)
                    {
                        go.GetComponent<Player>().Damage(Power, 0);
                    }
                    else
                    {
                        go.GetComponent<Partner>().Damage(Power, 0);
                    }
                }
            }
            bSpent = true;
        }

        if (bSpent)
        {
            Destroy(gameObject, 0.05f);
            transform.GetComponent<BoxCollider>().enabled = false;
            bBoom = true;
        }
        // This plays once, when the projectile is spent; a mob-mode call with no monster within
        // AttackArea plays nothing.
        if (bSpent && DeathSpawnFX != FX.LIST.None)
        {
            FX.Instance.Play(transform.position, DeathSpawnFX);
        }
       
       
    }
    void OnTriggerStay(Collider collision)
    {
        if (bBoom)
        {
            return;
        }

        // Contact triggers Boom only with the opposing side: mob throws on MOB colliders, player
        // throws on USER colliders.
        if (collision.tag == "MOB")
        {
            if (TargetType == TARGETTYPE.player)
            {
                return;
            }
            Boom();
        }
        if (collision.tag == "USER")
        {
            if (TargetType == TARGETTYPE.mob)
            {
                return;
            }
            Boom();
        }
    }
}
