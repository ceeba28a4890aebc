/*
 * Pushes the object backward along its local z at a speed that eases to zero.
 */
using UnityEngine;

public class fx_move : MonoBehaviour
{
    public float EndTime;
    public float SpeedTime;
    float fMoveTime;
    bool bMove = true;
    void Start ()
    {
	
	}

    void Update()
    {
        move();
	}

    void move()
    {
        if (!bMove)
        {
            return;
        }

        fMoveTime += Time.deltaTime;
        if (fMoveTime > EndTime)
        {
            bMove = false;
        }
         
        // Mathf.Lerp clamps its factor, so the speed reaches 0 within one second; at 0.5 s it is
        // SpeedTime/2.
        float speed = Mathf.Lerp(SpeedTime, 0, fMoveTime);

        transform.Translate(0, 0, -speed * Time.deltaTime);

    }
}
