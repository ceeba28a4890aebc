/*
 * Wraps the player's Animator behind a lazily found singleton. Play maps AniList values to the
 * AniNum integer parameter. Attack raises the archer bool or the knight combo integer, and Update
 * lowers it again after 0.2 s (archer) or 0.8 s (knight).
 */
using UnityEngine;
using System.Collections.Generic;

public class ANI : MonoBehaviour {
    private static ANI instance_;

    //애니메이션
    public Animator animator;

    public enum AniList
    {
        move,
        idle,
        death,
        attack,
        collection,
        dodge
    }

    private string isAnimationName;

    /// <summary>
    /// Maps each state to its AniNum value, e.g. move → 1, attack → 2; filled in Awake.
    /// </summary>
    private Dictionary<AniList, int> Ani = new Dictionary<AniList, int>();

    private float attackValueT;
    private bool bArcherAttack;
    private bool bKnightAttack;
 
    public static ANI Instance
    {
        get
        {
            // Uses an ANI already in the scene if there is one; otherwise creates a GameObject
            // named 1_Player with a new ANI on it.
            if (null == instance_)
            {
                instance_ = FindObjectOfType(typeof(ANI)) as ANI;

                if (instance_ == null)
                {
                    GameObject _obj = new GameObject("1_Player");
                    instance_ = _obj.AddComponent(typeof(ANI)) as ANI;
                }
            }
            return instance_;
        }
    }

    // Use this for initialization
    void Awake()
    {
        Ani[AniList.move] = 1;
        Ani[AniList.idle] = 0;
        Ani[AniList.death] = 3;
        Ani[AniList.attack] = 2;
        Ani[AniList.dodge] = 4;
    }

    void Start()
    {
    }

    void Update()
    {
        // The archer branch is checked first, so while bArcherAttack is set the knight timer is
        // not advanced.
        if (bArcherAttack)
        {
            attackValueT += Time.deltaTime;
            if (attackValueT > 0.2f)
            {
                animator.SetBool("A_Attack", false);
                attackValueT = 0;
                bArcherAttack = false;
            }
        }
        else if (bKnightAttack)
        {
            attackValueT += Time.deltaTime;
            if (attackValueT > 0.8f)
            {
                animator.SetInteger("K_Attack", 0);
                attackValueT = 0;
            }
        }
    }

    #region attack
    /// <summary>
    /// Each call resets the shared timer so the raised parameter stays up for its full window.
    /// </summary>
    public void Attack(Player.ATTACKTYPE _type, int _combo = 0)
    {
        switch (_type)
        {
            case Player.ATTACKTYPE.archer:
                attackValueT = 0;
                animator.SetBool("A_Attack", true);
                bArcherAttack = true;
                break;
            case Player.ATTACKTYPE.knight:
                attackValueT = 0;
                animator.SetInteger("K_Attack", _combo);
                bKnightAttack = true;
                break;
        }
    }

    public void OnCrazy()
    {
        animator.SetBool("Crazy", true);
    }
    public void StopCrazy()
    {
        animator.SetBool("Crazy", false);
    }
    #endregion

    public void SetCart(bool b) { animator.SetBool("Cart", b); }

    /// <summary>
    /// Sets AniNum from the table; for example, Play(AniList.dodge) sets it to 4.
    /// </summary>
    public void Play(AniList _name)
    {
     
        animator.SetInteger("AniNum", Ani[_name]);
    }
}
