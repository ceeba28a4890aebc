/*
 * Keeps a 64 by 128 grid of quarter-unit cells over the ground plane, where 1 marks a blocked
 * cell, and searches it for a walking route. The grid is filled either from NAVIBOX-tagged scene
 * objects or from the WALL entries of a stage in an XML resource. FindPath clamps the target into
 * the grid, then calls DistCheck again and again through makeChild: each step closes the current
 * node, adds its eight neighbours along with the path that led to each, and moves to the open node
 * nearest the target by Manhattan distance. NodeList, the step counter and the marker objects are
 * reset at the start of each FindPath, and GetRoad and GetRoadCount read the route NaviRoad holds.
 * The editor methods spawn wall boxes from XML, or save them to XML, write the file locally and
 * post it to a server.
 */
using UnityEngine;
using System.Collections;
using System.Xml;					
using System.Collections.Generic;
										
public class Navigation : MonoBehaviour {
	
	/// <summary>
	/// Cell (x, y) covers world x from x*0.25 and world z from y*0.25; only the value 1 counts as
	/// blocked.
	/// </summary>
	private int[,] Map;	// 미사일이 충돌 체크할 수 있는 맵
	/// <summary>
	/// Grid size in cells; at 0.25 per cell the defaults span 16 by 32 world units.
	/// </summary>
	public byte width = 64;   // 가로 (0.25 단위)
	public byte hight = 128;  // 세로 (0.25 단위)
	
	/// <summary>
	/// Counts makeChild steps in the current search; FindPath resets it and makeChild stops at 300.
	/// </summary>
	int naviStepCount = 0;
	
	/// <summary>
	/// Route of the last successful search, in plane coordinates where y stands for world z.
	/// </summary>
	Vector2[] NaviRoad;
	/// <summary>
	/// Eight quarter-unit steps, clockwise from +y, covering straight and diagonal moves.
	/// </summary>
	Vector2[] dirValue = new Vector2[8] {new Vector2(0,0.25f),new Vector2(0.25f,0.25f),new Vector2(0.25f,0),new Vector2(0.25f,-0.25f)
	,new Vector2(0,-0.25f),new Vector2(-0.25f,-0.25f),new Vector2(-0.25f,0),new Vector2(-0.25f,0.25f)};
	
	/// <summary>
	/// Every node touched in the current search, open or closed; FindNode scans it linearly by
	/// position.
	/// </summary>
	List<NODE> NodeList = new List<NODE> ();
	
	private class NODE 
	{
		/// <summary>
		/// Manhattan distance to the target, set only for open nodes.
		/// </summary>
		public float dist;
		public Vector2 pos;
		/// <summary>
		/// True for nodes already expanded or lying on a blocked or out-of-range cell; such nodes
		/// are never picked again.
		/// </summary>
		public bool wall;
		/// <summary>
		/// Positions walked before reaching this node, copied from its parent so each node owns its
		/// own list.
		/// </summary>
		public List<Vector2> depth = new List<Vector2> ();
		
		public NODE ()
		{
			dist = 0;
			wall = false;
		}
	}
	
	public Navigation ()
	{
		// Sized from the field defaults, because field initializers run before this body.
		Map = new int[width, hight];
		
		for(int i = 0; i<width; i++)
		{
			for(int j = 0; j<hight; j++)
				Map[i,j] = 0;
		}
	}
	
	void Awake()
	{
		// Sized again from width and hight as the inspector set them, which happens after the
		// constructor.
		Map = new int[width, hight];
	}
	
	//좌표입력했을때 해당 위치에 벽이있는지 확인
	public bool GetWall(Vector3 _pos)
	{
		// Truncates world x and z to cell indices, e.g. (1.3, 0, 2.6) gives cell (5, 10); the
		// position must lie inside the grid.
		int x = (int)(_pos.x / 0.25f);
		int y = (int)(_pos.z / 0.25f);
		
		if(Map[x,y] == 1)
			return true;
		return false;
	}
	
	public void CollBoxCheck()
	{
		// 전체 초기화 
		for(int i = 0; i<width; i++)
		{
			for(int j = 0; j<hight; j++)
				Map[i,j] = 0;
		}
		
		GameObject[] box = GameObject.FindGameObjectsWithTag("NAVIBOX");
		
		foreach(GameObject go in box)
		{
			// Steps back one cell so the 2 by 2 block sits around the box: a box at x 1.0 gives x
			// = 3, marking cells 3 and 4, which span world 0.75 to 1.25.
			int x = (int)((go.transform.position.x-0.25f) / 0.25f);
			int y = (int)((go.transform.position.z-0.25f) / 0.25f);
			
			Map[x,y] = 1;
			Map[(x+1),y] = 1;
			Map[x,(y+1)] = 1;
			Map[(x+1),(y+1)] = 1;
			
			go.transform.GetChild(0).gameObject.SetActive(false);
		}	
	}
	
	/// <summary>
	/// Writes n straight into one cell; GetWall and DistCheck treat only 1 as blocked.
	/// </summary>
	public void SetWall(int _x,int _y,int n)
	{
		Map[_x,_y] = n;
	}
	
	/// <summary>
	/// Matches by Vector2 equality and returns -1 when the position was never added.
	/// </summary>
	private int FindNode(Vector2 _pos)
	{
		for(int i = 0; i<NodeList.Count; i++)
		{
			if(NodeList[i].pos == _pos)
				return i;
		}
		return -1;
	}
	
	/// <summary>
	/// Runs one search step: closes the node at _pos, adds its unseen neighbours, then returns the
	/// index of the open node closest to _target across the whole list, so the search can jump back
	/// to an earlier branch.
	/// </summary>
	private int DistCheck(Vector2 _target,Vector2 _pos)
	{
		int n;
		
		// 먼저 현재 리스트에 있는지 확인 해야함
		n = FindNode(_pos);
		
		// Only the first call of a search meets an unknown _pos, and that start node records
		// itself as its path.
		if(n == -1)
		{
			NODE tmp = new NODE ();
			tmp.pos = _pos;
			tmp.wall = true;
			tmp.depth.Add(_pos);
			NodeList.Add(tmp);
		}
		else
			NodeList[n].wall = true;

		int findnodenumber;
	
		for(int i = 0; i<8; i++) // 8방향 체크 해서 가까운걸로 리턴
		{
			Vector2 tmppos = _pos + dirValue[i];
			
			// 리스트에 만든애가 있는지 확인 이미 있으면 못들어가게 하고 벽있으면 벽으로 체크 
			findnodenumber = FindNode(tmppos);
			
			// 만약 리스트에 없으면 그냥 추가하고 만일 벽도 없으면 체크 계산 
			if(findnodenumber == -1)
			{
				NODE tmpnode = new NODE();
				tmpnode.pos = tmppos;
				
				// Neighbours inherit the parent's path plus the parent's own position; the start
				// node's neighbours get the start alone.
				if(n != -1)
				{
					for(int j = 0; j<NodeList[n].depth.Count; j++)
						tmpnode.depth.Add(NodeList[n].depth[j]);
				}
				tmpnode.depth.Add(_pos);
				
				// 벽체크먼저
				bool wall = false;
				// Cells outside the grid or marked 1 become closed nodes, so they are never
				// chosen.
				if(tmppos.x >= (width * 0.25f) || tmppos.x < 0)
					wall = true;
				
				else if(tmppos.y >= (hight * 0.25f) || tmppos.y < 0)
					wall = true;
				
				else if(Map[(int)(tmppos.x / 0.25f),(int)(tmppos.y / 0.25f)] == 1)
				{
					wall = true;	
				}
				
				if(wall)
				{
					tmpnode.wall = true;
					NodeList.Add(tmpnode);
				}
				else
				{
					// Distance in world units, e.g. from (1, 1) to target (2, 3) it is 1 + 2 = 3.
					tmpnode.dist = Mathf.Abs(_target.x - tmppos.x) + Mathf.Abs(_target.y - tmppos.y);
					tmpnode.wall = false;
					NodeList.Add(tmpnode);
				}		
			}
			else
			{
				// 이미 리스트에 있을때 그냥 넘어감
				continue;
			}
		}
		
		// 리스트에서 제일 가까운거 확인
		int count = 0;
		
		// Picks the first open node that no other open node beats, so ties go to the node added
		// earliest.
		for(int i = 0; i<NodeList.Count; i++)
		{
			count = 0;
			
			// 이미 왔던쪽은 제외 시킴
			if(NodeList[i].wall)
				continue;

			for(int j = 0; j<NodeList.Count; j++)
			{
				// 벽일시는 제외
				if(NodeList[j].wall)
					continue;	

				if(NodeList[i].dist > NodeList[j].dist && i != j)
					count++;
			}
			
			if(count == 0)
				return i;
		}
		// Reached only when no open node is left; count was last reset to 0, so index 0, the start
		// node, is returned.
		return count;
	}
	
	public int GetRoadCount()
	{
		return NaviRoad.Length;
	}
	
	public Vector2[] GetRoad()
	{
		return NaviRoad;
	}
	/// <summary>
	/// The target is clamped into the grid, e.g. y = 40 becomes 31.75 at the default height, while
	/// _pos is used as given.
	/// </summary>
	public bool FindPath(Vector2 _target,Vector2 _pos)
	{
		if(_target.y >= hight * 0.25f)
			_target.y = hight * 0.25f - 0.25f;
		if(_target.x >= width * 0.25f)
			_target.x = width * 0.25f - 0.25f;
		
		if(_target.y < 0)
			_target.y = 0;
		if(_target.x < 0)
			_target.x = 0;
		
		// 리스트 초기화
		DeleteNaviFindBox();
		naviStepCount = 0;
		
		NodeList.Clear ();	
		
		int number = DistCheck(_target,_pos);
		
		// 길을 찾았을때!!! (바로 옆, 또는 이미 목표 위치)
		if(NodeList[number].pos == _target || _pos == _target)
		{
			NaviRoad = new Vector2 [1];
			NaviRoad[0] = _pos;
			
			return true;
		}

		if(makeChild(_target,_pos,number))
			return true;
		else 
			return false;
	}

	private void DeleteNaviFindBox()
	{	
		GameObject[] box = GameObject.FindGameObjectsWithTag("NAVIFINDBOX");
		
		foreach(GameObject go in box)
			Destroy (go);
	}
	
	/// <summary>
	/// Each call expands the node chosen by the previous call. After 300 calls it returns false and
	/// leaves NaviRoad as the previous search set it.
	/// </summary>
	private bool makeChild(Vector2 _target,Vector2 _pos,int _number)
	{
		
		naviStepCount++;
		
		if(naviStepCount > 300)
			return false;
		
		Vector2 tmpPos = NodeList[_number].pos;
		
		int tmpNumber = DistCheck(_target,NodeList[_number].pos);
		
		// A route is found only when a chosen node's position equals _target, so the target must
		// be reachable in quarter-unit steps from _pos.
		if(NodeList[tmpNumber].pos == _target)
		{
			NaviRoad = new Vector2[NodeList[tmpNumber].depth.Count];
			
			for(int i = 0; i<NodeList[tmpNumber].depth.Count; i++)
			{
				NaviRoad[i] = NodeList[tmpNumber].depth[i];
				
				// Drops a marker prefab at each route point, with route y mapped to world z.
				GameObject tmp = Instantiate(Resources.Load("PREFAB/ui_NaviFindBox"),new Vector3(NaviRoad[i].x,0,NaviRoad[i].y),Quaternion.identity) as GameObject;
			}
			
			Debug.Log("NaviRoad Loop : " + naviStepCount);
			
			return true;
		}
		else
			return makeChild(_target,_pos,tmpNumber);
	}
	
	// 맵 추가 하기..
	
	public void Edit(int stage,int level)
	{
		CreatdNaviBox(stage,level);
	}

	/// <summary>
	/// Each WALL entry holds "x_y" in cells, so "8_12" spawns a box at world (2, 0.5, 3) under
	/// 3_Editbox.
	/// </summary>
	private void CreatdNaviBox(int stage,int level)
	{
		GameObject editBoxRoot = GameObject.Find("3_Editbox");
		
		TextAsset textAsset = (TextAsset)Resources.Load("XML/Map_Navi", typeof(TextAsset));
		XmlDocument dom = new XmlDocument();
		dom.XmlResolver = null;
		dom.LoadXml(textAsset.text);
		
		XmlNodeList walls = dom.SelectNodes("//Stage"+stage+"-"+level+"/WALL");
		
		if(walls.Count == 0)
			return;
		
		for(int i = 0; i<walls.Count; i++)
		{
			string[] tmp = walls[i].InnerText.Split('_');
			
			GameObject go_ =Instantiate(Resources.Load("PREFAB/ui_NaviBox"),new Vector3(int.Parse(tmp[0]) * 0.25f,0.5f,int.Parse(tmp[1]) * 0.25f),Quaternion.identity) as GameObject;	
			go_.transform.parent = editBoxRoot.transform;
		}
	}
	
	/// <summary>
	/// Marks the 2 by 2 block whose upper-right cell is the stored x_y, the block CollBoxCheck marks
	/// for a box there, on top of the current grid without clearing it.
	/// </summary>
	public void NaviMapLoad(int stage,int level)
	{
		TextAsset textAsset = (TextAsset)Resources.Load("XML/Map_Navi", typeof(TextAsset));
		XmlDocument dom = new XmlDocument();
		dom.XmlResolver = null;
		dom.LoadXml(textAsset.text);
		
		XmlNodeList walls = dom.SelectNodes("//Stage"+stage+"-"+level+"/WALL");
		
		for(int i = 0; i<walls.Count; i++)
		{
			string[] tmp = walls[i].InnerText.Split('_');
			
			Map[int.Parse(tmp[0])-1,int.Parse(tmp[1])-1] = 1; Map[int.Parse(tmp[0]),int.Parse(tmp[1])-1] = 1;
			Map[int.Parse(tmp[0])-1,int.Parse(tmp[1])] = 1; Map[int.Parse(tmp[0]),int.Parse(tmp[1])] = 1;
		}
	}
	
	/// <summary>
	/// Builds a Stage{stage}-{level} element in the XML/Map_Navi resource, in place of an earlier one,
	/// with one WALL "x_y" per NAVIBOX object, e.g. a box at x 2.0, z 3.0 gives "8_12".
	/// </summary>
	public void NaviMapSave(int stage,int level)
	{
		TextAsset textAsset = (TextAsset)Resources.Load("XML/Map_Navi", typeof(TextAsset));
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		
		doc.LoadXml(textAsset.text);
		
		if(doc!=null)
		{
			GameObject Obj = GameObject.Find("2_Map");
			
			XmlNode old = doc.SelectSingleNode("//Stage"+stage+"-"+level);	// 다른 스테이지는 남기고 이 스테이지만 새로
			if(old != null) old.ParentNode.RemoveChild(old);
			
			XmlElement Ele = doc.CreateElement("Stage"+stage+"-"+level);
			
			GameObject[] naviBoxes = GameObject.FindGameObjectsWithTag("NAVIBOX");
			
			foreach(GameObject go in naviBoxes)
			{
				int x = (int)(go.transform.position.x / 0.25f);
				int y = (int)(go.transform.position.z / 0.25f);	
				string tmp = x.ToString() + "_" + y.ToString();
				
				xmlMapSaveElement(doc,"WALL",tmp,Ele);	
				
				// Appending the same element again moves it rather than copying it, so the root
				// gains it once; if there are no boxes it is never appended.
				doc.DocumentElement.AppendChild(Ele);
			}
		}
		
		// Keeps a tick-stamped copy of each save; the fixed-name copy is the one read back and
		// posted as form field "file", and the Resources copy is at the path the load methods
		// read.
		doc.Save(Application.persistentDataPath.ToString() + "/Map_Navi- " +System.DateTime.Now.Ticks.ToString() + ".xml");
		doc.Save(Application.persistentDataPath.ToString() +  "/Map_Navi.xml");
		doc.Save(Application.dataPath + "/Resources/XML/Map_Navi.xml");
		
		StartCoroutine(IE_WebMapSave());	// 파일 읽기를 기다린 뒤 업로드
	}
	
	/// <summary>
	/// Adds one child element called name, holding value as its text, under ParentEle.
	/// </summary>
	void xmlMapSaveElement(XmlDocument doc,string name, string value,XmlElement ParentEle){
		XmlElement childEle=doc.CreateElement(name);
		childEle.InnerText=value;
		ParentEle.AppendChild(childEle);
	}
	
	/// <summary>
	/// Coroutine form of the upload, which waits for the local file read and then for the post.
	/// </summary>
	private IEnumerator IE_WebMapSave()
	{
		Debug.Log("afasf");
		
		WWW file_ = new WWW("file:///" + Application.persistentDataPath.ToString() + "/Map_Navi.xml"); //读取本地文档
		yield return file_;
		
		WWWForm wwwData=new WWWForm();
		
		wwwData.AddBinaryData("file", file_.bytes,"Map_Navi");
		
		// 업로드
		WWW uploadURL = new WWW ("http://mapserver.example/noble/data/upload.php", wwwData);
		
		yield return uploadURL;
		Debug.Log("OK");
	}

}
