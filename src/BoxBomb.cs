/*
 * Animates a thrown object. At Start it faces the player, turns by up to 60 degrees either way,
 * and randomizes its distance, hop time and height. Each frame it slides along local z, spins
 * about z in steps, and makes two sine-shaped hops before settling at y = 0.
 */
using UnityEngine;

public class BoxBomb : MonoBehaviour
{
    private float t = 0f;
    private int JumpCount = 0;
    private float jumpTime = 0f;

    private bool bJump = true;
    private bool bMove = true;
    private bool bRotate = true;

    private float rot_t = 0f;

    public float DropPointMul = 2f;

    private float moveT = 0;

    private float fFlyTime = 0f;

    private float jumpEndTime = 0.5f;
    private float moveEndTime = 0.6f;
 
    private float jumpY = 1f;

    private float fFlyDist = -4f;
    //------------------------------------//
    void Start()
    {
        transform.LookAt( Player.Instance.transform.position );
        transform.Rotate( 0f, Random.Range(-60, 60), 0f);

        // The integer range -1 to 2 makes fFlyDist -5 to -2. Because it is negative, the object
        // moves backward, away from the player it faces.
        fFlyDist += Random.Range(-1, 3);
        // Gives a first hop lasting 0.5 to 0.9 seconds.
        jumpEndTime += Random.Range(0, 5) * 0.1f;

        jumpY += Random.Range(0f, 1.5f); //offset

        rot_t = Time.time;
    }

    void Update()
    {
        t += Time.deltaTime;
        jumpTime += Time.deltaTime;
        
        move();
        rotate();
        jump();
    }

    void move()
    {
        if (!bMove) { return; }

        // The slide lasts jumpEndTime plus 0.8 of it, which equals both hops together. With 0.5,
        // its speed falls linearly from fFlyDist to 0 over 0.9 s.
        float mul_ = 1f / (jumpEndTime + jumpEndTime * 0.8f);

        fFlyTime += Time.deltaTime * 5f;

        float value_ = 0f; 

        if (t * mul_ <= 1f)
        {
            value_ = Mathf.Lerp (fFlyDist, 0, t * mul_);
        }
        else { bMove = false; }
        
        transform.Translate(0, 0, value_ * Time.deltaTime);
    }

    void rotate()
    {
        // Spin steps happen at most every 0.04 s. The step size falls from 10 degrees to 0 as t
        // reaches 1.25 s.
        if (Time.time - rot_t < 0.04f) { return; }

        if (bRotate)
        {
            rot_t = Time.time;

            float tt = t * 0.8f ;
            float value_ = Mathf.Lerp(10f, 0f, tt);

            transform.Rotate(new Vector3(0, 0, value_));

            if (tt > 1f)
            {
                bRotate = false;
            }
        }
    }

    void jump()
    {
        if (!bJump) { return; }

        // The second hop uses 30% of the height and 80% of the time. For example, jumpY 2 and
        // jumpEndTime 0.5 give 2 units in 0.5 s, then 0.6 units in 0.4 s.
        float Height_ = (JumpCount == 0) ? jumpY : jumpY * 0.3f;
        float endTime = (JumpCount == 0) ? jumpEndTime : jumpEndTime * 0.8f;

        float angle = jumpTime * (180f / endTime);
        float value = Mathf.Sin(Mathf.PI * (angle / 180));
        
        // Clamps the sine so rounding past the half period cannot push the object below ground.
        if (value <= 0) value = 0;

        if (jumpTime < endTime)
        {
            transform.position = new Vector3(transform.position.x, value * Height_, transform.position.z);
        }
        else
        {
            if (JumpCount < 1)
            {
                JumpCount++;
                jumpTime = 0f;

                return;
            }
            else 
            {
                // The second landing also stops the slide, and the object is snapped to the
                // ground.
                bMove = false;
                bJump = false;

                transform.position = new Vector3(transform.position.x, 0, transform.position.z);
            }
        } 
    }


}
