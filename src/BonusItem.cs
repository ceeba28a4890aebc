/*
 * Drives a dropped box. It falls at 15 units per second until it reaches y = 0, and then ItemOpen
 * starts a squash-and-stretch that ends by calling Open. A Bouns box spawns one random reward
 * after 0.2 s and is destroyed 1.5 s after opening. A Clear box spawns 100 money prefabs and, for
 * the next six seconds, keeps dropping pooled money, plus cash and a rare box when bCashBouns is
 * set.
 */
using UnityEngine;
using System.Collections;

public class BonusItem : MonoBehaviour 
{
	public enum TYPE {Bouns, Clear}
	public TYPE Type = TYPE.Bouns;

	float deathTime = 0f;

	bool bDown = true;

	public Animation AniObj;
	
	float DropMoneyTime = 0;
    float DropCashTime = 0;

    int DropCashCount = 0;

    float DropMoneyEndTime = 0f;

    bool bDropMoney = false;
    bool bRare = false;
    bool bOpen = false;

    bool b_damageScale = false;
    float damageScaleT = 0f;

    public float DamageScaleValue = 0.7f;

    /// <summary>
    /// Gates the cash and rare-box drops of a Clear box; pooled money drops either way.
    /// </summary>
    public bool bCashBouns = true;
    //------------------------------------//
    void Start ()
    {
        if (Type == TYPE.Bouns)
        {
            // The integer Random.Range excludes its upper bound, so the starting yaw is -90 to 89
            // degrees.
            transform.Rotate(new Vector3(0, Random.Range(-90, 90), 0));
        }
    }
	
    void Update()
    {
        ItemDown();
        dropMoney();

        DamageScale();
    }

    void ItemDown()
    {
        if (!bDown) return;

        transform.Translate(0, -15 * Time.deltaTime, 0);

        // Snaps the box to the ground plane once it sinks below zero. The landing animation is
        // skipped when a Clear box is already dropping money.
        if (transform.position.y < 0)
        {
            transform.position = new Vector3(transform.position.x, 0, transform.position.z);

            if(!bDropMoney) AniObj.Play("item_box_down01");

            bDown = false;
        }
    }

    public void ItemOpen()
    {
        // Only the first call starts the scale effect, so repeated hits cannot open the box twice.
        if (bOpen) return;

        bOpen = true;

        b_damageScale = true;
    }

    IEnumerator IE_BounsItemSpawn(Vector3 _pos, float deley)
    {
        yield return new WaitForSeconds(deley);

        // Picks from 0 to 119. Below 30 gives a cart (25%), 30 to 65 a partner (30%), 66 to 89 a
        // potion (20%), and 90 to 119 a pugg box (25%).
        int r = Random.Range(0, 120);

        Vector3 pos_ = new Vector3(_pos.x, 0, _pos.z);

        if (r < 30)
        {
            GameObject cart_ = Instantiate(Resources.Load("PREFAB/item_cart01"), _pos, Quaternion.identity) as GameObject;

            // The cart also gets a UI marker and switches Manager to its cart-mode monster spawn.
            Ngui.Instance.ui_CartInShow(cart_.transform);

            Manager.Instance.OnMonsterSpawn_CartMode();
        }
        else if (r < 66)
        {
            Instantiate(Resources.Load("PREFAB/Partner_Pugg01"), _pos, Quaternion.identity);
        }
        else if (r < 90)
        {
            for (int i = 0; i < 1; i++)
            {
                Instantiate(Resources.Load("PREFAB/item_potion01"), _pos, Quaternion.identity);
            }
        }
        else
        {
            Instantiate(Resources.Load("PREFAB/item_puggBox"), _pos, Quaternion.identity);
        }
    }

    void Open()
    {
        AniObj.Play("item_box_open01");

        if (Type == TYPE.Bouns)
        {
            StartCoroutine(IE_BounsItemSpawn(transform.position, 0.2f));

            Destroy(gameObject, 1.5f);
        }
        else if (Type == TYPE.Clear)
        {
            // Setting bDropMoney starts dropMoney's six-second stream and suppresses the landing
            // animation in ItemDown.
            bDropMoney = true;

            Destroy(gameObject, 10f);

            for (int i = 0; i < 100; i++)
            {
                Instantiate(Resources.Load("PREFAB/item_money"), transform.position, Quaternion.identity);
                
            }
        }
    }

    void DamageScale()
    {
        if (b_damageScale)
        {
            // The timer grows by 10 per second, so each phase takes 0.1 s. In phase one value goes
            // from 0 to 1, scaling to (2, 0, 2). In phase two it goes from 1 to DamageScaleValue,
            // so 0.7 gives (1.7, 0.3, 1.7).
            damageScaleT += Time.deltaTime * 10f;

            float value = 0f;

            if (damageScaleT <= 1f) value = Mathf.Lerp(0, 1, damageScaleT);
            else value = Mathf.Lerp(1, DamageScaleValue, (damageScaleT - 1f));
            
            // After about 0.2 s the box opens, and value is zeroed so the scale returns to (1, 1,
            // 1) on this same frame.
            if (damageScaleT > 2f)
            {
                Open();

                b_damageScale = false;
                damageScaleT = 0f;
                value = 0f;
            }

            transform.localScale = new Vector3(1f + value, 1f - value, 1f + value);
        }
    }

    void dropMoney()
    {
        if (!bDropMoney) { return; }

        DropMoneyTime  += Time.deltaTime;
        DropCashTime += Time.deltaTime;

        DropMoneyEndTime += Time.deltaTime;
        
        // The flag is cleared here, but the rest of this frame still runs, so one last drop can
        // happen at the six-second mark.
        if(DropMoneyEndTime > 6f) {
            bDropMoney = false;
        }

        {
            float x = Random.Range(-0.4f, 0.4f);
            float z = Random.Range(-0.4f, 0.4f);

            Vector3 pos = new Vector3(x, 0, z);

            // The first frame after three seconds goes to the rare box instead of money. bRare is
            // set even when bCashBouns is off, so this branch runs only once.
            if (DropMoneyEndTime > 3f && !bRare)
            {
                if (bCashBouns)
                {
                    Instantiate(Resources.Load("PREFAB/item_rareBox"), transform.position + pos, Quaternion.identity);
                }
                bRare = true;
            }
            else
            {
                if (DropMoneyTime > 0.1f)
                {
                    Manager.Instance.MoneyPoolList.Spawn(transform.position);
                    // Resetting to zero discards any leftover time, so there is at most one pooled
                    // money per frame and per 0.1 s.
                    DropMoneyTime = 0f;
                }

                // Cash drops every 0.7 s. About eight such chances fit in six seconds, so the cap
                // of five is reached.
                if (bCashBouns && DropCashTime > 0.7f && DropCashCount < 5)
                {
                    Instantiate(Resources.Load("PREFAB/item_Cash"), transform.position + pos, Quaternion.identity);
                    
                    DropCashTime = 0f;
                    DropCashCount++;
                }
            }
            
        }
    }
}
