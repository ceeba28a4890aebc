/*
 * Loads and saves a stage's road layout as XML. MapLoad spawns a prefab for each ROAD entry of
 * Stage{stage}-{level}. MapSave records ROAD-tagged objects by name and other children of 2_Map
 * with their position, writes the file and uploads it.
 */
using UnityEngine;
using System.Collections;
using System.Xml;

public class Stage : MonoBehaviour {
	
	public Stage()
	{
	}
	
	public void MapLoad(int stage,int level)
	{
		TextAsset textAsset = (TextAsset)Resources.Load("XML/MapData", typeof(TextAsset));
		XmlDocument dom = new XmlDocument();
		dom.XmlResolver = null;
		dom.LoadXml(textAsset.text);
		
		// Each ROAD node's text, as MapSave writes it, names a prefab under PREFAB/, which is
		// spawned at the origin.
		XmlNodeList roads = dom.SelectNodes("//Stage"+stage+"-"+level+"/ROAD");
		
		foreach(XmlElement e in roads)
		{
			string str = e.InnerText;

			GameObject go = Instantiate(Resources.Load("PREFAB/"+str),new Vector3(0,0,0),Quaternion.identity) as GameObject;
		}
		
		XmlNodeList posname = dom.SelectNodes("//Stage"+stage+"-"+level+"/ROAD");
		
		foreach(XmlElement e in roads)
		{

		}
	}
	
	/// <summary>
	/// Starts from the XML/MapData resource, drops an earlier Stage{stage}-{level} element and appends
	/// a new one to its root, but only if there is at least one ROAD object or other 2_Map child.
	/// </summary>
	public void MapSave(int stage,int level)
	{
		GameObject mapRoot = GameObject.Find("2_Map");
		
		TextAsset textAsset = (TextAsset)Resources.Load("XML/MapData", typeof(TextAsset));
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		
		doc.LoadXml(textAsset.text);
		
		if(doc!=null)
		{
			XmlNode old = doc.SelectSingleNode("//Stage"+stage+"-"+level);	// 다른 스테이지는 남기고 이 스테이지만 새로
			if(old != null) old.ParentNode.RemoveChild(old);
			
			XmlElement Ele = doc.CreateElement("Stage"+stage+"-"+level);
			
			GameObject[] roadObjects = GameObject.FindGameObjectsWithTag("ROAD");
			
			foreach(GameObject go in roadObjects)
			{
				xmlMapSaveElement(doc,"ROAD",go.name,Ele);
				
				doc.DocumentElement.AppendChild(Ele);
			}
			
			for(int i = 0; i<mapRoot.transform.childCount; i++)
			{
				// ROAD children were written above, so only the rest are stored as name/x/z, e.g.
				// child "Tree" at x 1.5, z 4 gives "Tree/1.5/4".
				if(mapRoot.transform.GetChild(i).tag == "ROAD")
					continue;
				
				string value = "";
				
				value += mapRoot.transform.GetChild(i).name + "/";
				value += mapRoot.transform.GetChild(i).transform.position.x + "/";
				value += mapRoot.transform.GetChild(i).transform.position.z;
				
				xmlMapSaveElement(doc,"STARTOBJ",value,Ele);
				
				doc.DocumentElement.AppendChild(Ele);
			}
		}
		
		// Writes a tick-stamped copy, a fixed-name copy that is read back and posted as form field
		// "file", and a copy in the project's Resources.
		doc.Save(Application.persistentDataPath.ToString() + "/MapData- " +System.DateTime.Now.Ticks.ToString() + ".xml");
		doc.Save(Application.persistentDataPath.ToString() +  "/MapData.xml");
		doc.Save(Application.dataPath + "/Resources/XML/MapData.xml");
		
		WWW file_ = new WWW("file:///" + Application.persistentDataPath.ToString() + "/MapData.xml"); //读取本地文档
		StartCoroutine(IE_WebMapSave(file_));
	}
	
	/// <summary>
	/// Waits for the local file read, then posts its bytes.
	/// </summary>
	private IEnumerator IE_WebMapSave(WWW file_)
	{
		yield return file_;
		
		WWWForm wwwData=new WWWForm();
		wwwData.AddBinaryData("file", file_.bytes,"MapData");
		
		// 업로드
		WWW uploadURL = new WWW ("http://mapserver.example/noble/data/upload.php", wwwData);
	}
	
	void xmlMapSaveElement(XmlDocument doc,string name, string value,XmlElement ParentEle){
		XmlElement childEle=doc.CreateElement(name);
		childEle.InnerText=value;
		ParentEle.AppendChild(childEle);
	}
}
