/*
 * Pre-instantiates copies of a Resources prefab as inactive children of a parent, then hands them
 * out at requested positions using a round-robin cursor. Create fills the list, and for "mob_"
 * prefabs on the network master it also registers each copy and broadcasts the batch. Spawn then
 * activates the next inactive entry, and DelAll destroys the entries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ObjectPool : MonoBehaviour
{
		/// <summary>
		/// num is the next list index Spawn tries. loop counts entries skipped in the current
		/// search, so a search stops after one full pass of the list.
		/// </summary>
		private int num = 0;
		private int loop = 0;
		private List<GameObject> MobList = new List<GameObject> ();
		private Vector3 StartPoint = new Vector3 (1000, 0, 1000);

		//----------------------------------------------------

		public void Create (string _name, int _count)
		{
				GameObject ob = GameObject.Find ("4_ObjectPool");
				Create (_name, _count, ob.transform);

		}

		public void Create (string _name, int _count, Transform _parent)
		{
                string netNums = string.Empty;

				for (int i=0; i<_count; i++) {
						GameObject ob = Instantiate (Resources.Load (_name), StartPoint, Quaternion.identity) as GameObject;
						MobList.Add (ob);
						ob.transform.parent = _parent;
						ob.SetActive (false);

						if (_name.IndexOf ("mob_") != -1 && Manager.Instance.MultyMode == Manager.MULTI.Master) {
								int netNum = Manager.Instance.AddNetObject (ob, 0, false);
                                netNums += netNum.ToString() + "/";
						}
				}

				if (_name.IndexOf ("mob_") != -1 && Manager.Instance.MultyMode == Manager.MULTI.Master) {
						// The message is the second '/'-separated segment of the prefab path, then
						// the count, then the collected ids. For example, path "A/mob_1" with
						// count 2 and ids 5 and 6 gives "mob_1/2/5/6/".
						string data = _name.Split ('/') [1] + "/" + _count + "/" + netNums;
						N_Multiplay.Instance.SendMessage (data, N_Multiplay.PACKAGE.MobCreate);
				}
		}

		public void DelAll ()
		{
				for (int i=0; i<MobList.Count; i++) {
						Destroy (MobList [i]);
				}

		}

		public GameObject Spawn (Vector3 _pos)
		{
				GameObject ob = null;
				// An empty list or a destroyed entry (which compares equal to null) advances the
				// cursor. After a full pass of such entries Spawn logs and returns null.
				if (MobList.Count == 0 || MobList [num] == null) {
						num++;
						loop++;
						if (num >= MobList.Count)
								num = 0;
						if (loop >= MobList.Count) {
								loop = 0;
								NGUIDebug.Log ("Obj_Null");
								return ob;
						}
						return Spawn (_pos);
				} else {
						ob = MobList [num];
				}

				if (ob.activeSelf) {
						num++;
						loop++;

						if (num >= MobList.Count)
								num = 0;

						// When every entry is active, the entry checked at the end of the pass is
						// moved and returned even though it is already in use.
						if (loop >= MobList.Count) {
								loop = 0;
								ob.transform.position = _pos;
								ob.SetActive (true);
								return ob;
						}

						return Spawn (_pos);
				} else {
						ob.transform.position = _pos;
						ob.SetActive (true);

						loop = 0;
						num++;

						if (num >= MobList.Count)
								num = 0;
				}

				return ob;
		}
}
