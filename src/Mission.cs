/*
 * Builds the mission list from saved progress and an XML resource. Open splits the saved mission
 * string on '/', creates a bar for each segment through Xml_GetMission, and counts segments whose
 * first '_' field exceeds 2 as finished for the label. Each bar then reads its own progress from
 * the same saved string by its index.
 */
using UnityEngine;
using System.Xml;

public class Mission : MonoBehaviour {

    public UILabel Label_MissionCount;

    void Start () {
	
	}
	
	void Update () {
	
	}

    public void Open()
    {
        string[] missions = csKey.GetString("PP_MISSION").Split('/');

        int FinCount = 0;
        // The loop stops one short of the segment count, so the last '/' piece is never treated as
        // a mission.
        for (int i = 0; i < missions.Length - 1; i++)
        {
            Xml_GetMission(i);
            // A segment such as "3_10" has level 3 and counts as finished.
            FinCount = int.Parse(missions[i].Split('_')[0]) > 2 ? FinCount + 1 : FinCount;
        }
        Label_MissionCount.text = (missions.Length - 1).ToString() + "  개 미션 중    " + FinCount.ToString()  + " 완료";
    }

    void Xml_GetMission(int missionNum)
    {
        TextAsset textAsset = (TextAsset)Resources.Load("XML/Mission", typeof(TextAsset));
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(textAsset.text);

        XmlNodeList nodes = doc.SelectNodes("//m" + missionNum.ToString());
        foreach (XmlElement node in nodes)
        {
            string Img = node.SelectSingleNode("Img").InnerText;
            int x = int.Parse(node.SelectSingleNode("x").InnerText);
            int y = int.Parse(node.SelectSingleNode("y").InnerText);

            GameObject go = Instantiate(Resources.Load("PREFAB/ngui_MissionBar"), transform.position, Quaternion.identity) as GameObject;
            go.transform.parent = transform.GetChild(0).transform;

            for (int i = 0; i < 3; i++)
            {
                go.GetComponent<MissionBar>().MissionCash[i] = int.Parse(node.SelectSingleNode("Cash" + i.ToString()).InnerText);
                go.GetComponent<MissionBar>().MissionValue[i] = int.Parse(node.SelectSingleNode("Value" + i.ToString()).InnerText);
            }

            go.GetComponent<MissionBar>().ui_Image.spriteName = Img;
            go.GetComponent<MissionBar>().ui_Image.SetDimensions(x, y);

            go.GetComponent<MissionBar>().MissionNum = missionNum;
            go.GetComponent<MissionBar>().Text = node.SelectSingleNode("Text").InnerText;

            // Bars stack 182 units apart: index 0 sits at y 162, and index 2 at -202.
            go.GetComponent<MissionBar>().transform.localPosition = new Vector3(0, 162 - (missionNum) * 182, 0);
            go.transform.localRotation = new Quaternion(0, 0, 0, 1);
            go.transform.localScale = new Vector3(1, 1, 1);

            // This call comes last because it reads MissionNum, MissionValue and MissionCash,
            // which are set above.
            go.GetComponent<MissionBar>().Initialize();
        }
    }

  
}
