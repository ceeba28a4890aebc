/*
 * Builds a grid of width by hight map blocks, 4 by 8 unless SetGroundSize ran first, under the
 * object named "2_Map". Each cell gets a randomly chosen block prefab and rotation.
 */
using UnityEngine;

public class Ground : MonoBehaviour
{
    private int width = 4;
    private int hight = 8;
    //------------------------------------//
    void Start()
    {

    }

    void Update()
    {

    }

    public void SetGroundSize(int _x, int _y)
    {
        width = _x;
        hight = _y;
    }

    public void CreateGround(int stage, int level)
    {
        GameObject parents = GameObject.Find("2_Map");
        
        for (int x = 0; x < width; x++)
        {
            for (int z = 0; z < hight; z++)
            {
                // The result is 0 to 6. Both 0 and 1 give block 1, with 1 turned about 90 degrees
                // around y. Values 2 to 5 give block 2 at about 0, 90, 180 and -90 degrees, so
                // block 2 comes up 4 times in 7. A 6 gives block 3.
                int num = Random.Range(0, 7);
                Quaternion rot = new Quaternion(0, 0, 0, 1);

                string blockNum = "1";

                switch (num)
                {
                    case 1:
                        rot = new Quaternion(0f, 0.7f, 0f, 0.7f);
                        blockNum = "1";
                        break;
                    case 2:
                        blockNum = "2";
                        break;
                    case 3:
                        rot = new Quaternion(0f, 0.7f, 0f, 0.7f);
                        blockNum = "2";
                        break;
                    case 4:
                        rot = new Quaternion(0f, 1f, 0f, 0f);
                        blockNum = "2";
                        break;
                    case 5:
                        rot = new Quaternion(0f, 0.7f, 0f, -0.7f);
                        blockNum = "2";
                        break;
                    case 6: 
                        blockNum = "3"; break;
                    default:
                        break;
                }

                // The prefab name is map_block0 followed by the number. Cells are 4 units apart
                // with centres offset by 2, so x = 1, z = 2 lands at (6, 0, 10).
                GameObject grond = Instantiate(Resources.Load("PREFAB/map_block0"+blockNum), 
                                                new Vector3(2 + (x * 4), 0, 2 + (z * 4)), rot) as GameObject;

                // Find returns null when no "2_Map" object exists, and this line would then throw.
                grond.transform.parent = parents.transform;

            }
        }
    }
}
