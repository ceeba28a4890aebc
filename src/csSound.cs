/*
 * Keeps one audio manager that loads a fixed set of clips from Resources into a lookup keyed by
 * TYPE, then plays them as effects or background music. Awake fills that lookup, and Play and BGM
 * index it directly, so Awake must run before either is called. The immediate Play overload plays
 * through NGUITools and is capped by a per-frame counter that Update resets. The delayed overload
 * waits in a coroutine and plays on this component's own audio source. Volume reads stored
 * switches through csKey and applies them to the AudioSource on the object named 0_KEY.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class csSound : MonoBehaviour {
	static csSound instance_ = null;

	public enum TYPE{
				Button,
				sndStarUp,
				sndMoney,
				sndDeath01,
				BGM_MAIN,
				BGM_BATTLE,
				BGM_BOSS,
				hit01,
				Present,
				Mail,
				PetMoney,
				StageReward,
				};

	/// <summary>
	/// Returns the cached instance if there is one. Otherwise it uses the first csSound in the
	/// scene, or creates a new object named 0_Manager with one attached, so callers never get null.
	/// </summary>
	public static csSound Instance {
		get {
			if (instance_ == null) {
				instance_ = FindObjectOfType(typeof(csSound)) as csSound;

				if (instance_ == null) {
					GameObject singleton = new GameObject("0_Manager");
					instance_ = singleton.AddComponent(typeof(csSound)) as csSound;
				}
			}
			return instance_;
		}
	}

	public bool OnSoundEffect = true;
	public bool OnSoundBGM = true;  
	/// <summary>
	/// These hold on/off switches, not levels. Volume treats 1 as on and any other value as off for
	/// background music, and n_Effectvolume is passed straight through as the PlayOneShot volume.
	/// </summary>
	int n_BGvolume = 1 ;
	int n_Effectvolume = 1 ;

	Dictionary<TYPE, AudioClip> sndList = new Dictionary<TYPE, AudioClip>();

	public AudioClip sndBlockNext;

	/// <summary>
	/// Counts the immediate effects started in the current frame. Update sets it back to zero.
	/// </summary>
	int soundCount;

	// Use this for initialization
	void Awake () {
		sndList = new Dictionary<TYPE, AudioClip>();
		sndList[ TYPE.Button ] = (AudioClip)Resources.Load("SOUND/click");
		sndList[ TYPE.sndStarUp ] = (AudioClip)Resources.Load("SOUND/starup");
		sndList[ TYPE.sndMoney ] = (AudioClip)Resources.Load("SOUND/money");
		sndList[ TYPE.sndDeath01 ] = (AudioClip)Resources.Load("SOUND/death01");
		sndList[ TYPE.BGM_MAIN ] = (AudioClip)Resources.Load("SOUND/Dream_Folding");
		sndList[ TYPE.BGM_BATTLE ] = (AudioClip)Resources.Load("SOUND/Puzzle_Game_01");
		sndList[ TYPE.BGM_BOSS ] = (AudioClip)Resources.Load("SOUND/Casual_Game_BGM_1_Loop");
		sndList[ TYPE.hit01 ] = (AudioClip)Resources.Load("SOUND/monster_hit01");
		sndList[ TYPE.Present ] = (AudioClip)Resources.Load("SOUND/Present");
		sndList[ TYPE.Mail ] = (AudioClip)Resources.Load("SOUND/Mail");
		sndList[ TYPE.PetMoney ] = (AudioClip)Resources.Load("SOUND/PetMoney");
		sndList[ TYPE.StageReward ] = (AudioClip)Resources.Load("SOUND/StageReward");

	}

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		soundCount = 0;
	}

	public void Volume (){

		n_BGvolume = csKey.GetInt( "PP_SNDBG" );
		n_Effectvolume = csKey.GetInt( "PP_SNDEFFECT" );

		if(GameObject.Find("0_KEY") != null) {
				AudioSource ads = GameObject.Find("0_KEY").GetComponent<AudioSource>();
				if( n_BGvolume == 1 ){
				ads.volume = 0.2f;
			}else{
		        ads.volume = 0 ;
			}
		}                               
				
	}
	
	IEnumerator IE_Play( AudioClip _snd, float deley ) {
		yield return new WaitForSeconds(deley);
		Vector3 v = Camera.main.transform.position;
		if( _snd != null ){
			// The star-up clip is never played through this delayed path; the coroutine ends here
			// for it.
			if(_snd == sndList [ TYPE.sndStarUp ] ){
				yield break;
			}
			// With n_Effectvolume at 0 the clip still plays, but at zero volume.
			audio.PlayOneShot (_snd,n_Effectvolume);
		}
	}	

	public void Play( TYPE _t ) {
		if(!OnSoundEffect){
			return ;
		}
		
		// Allows at most three calls per frame. Counts 0, 1 and 2 pass, and the fourth call sees 3
		// and returns.
		if(soundCount>2) {
						return;
		}
		
		soundCount ++;
		
		AudioClip ac = sndList [_t];
		if (ac != null) {
			NGUITools.PlaySound(ac);
		}
	}
	
		/// <summary>
		/// This overload skips the per-frame cap and does not increase soundCount.
		/// </summary>
		public void Play( TYPE _t , float deley ) {
				if(!OnSoundEffect){
						return ;
				}
				AudioClip ac = sndList [_t];
				StartCoroutine(IE_Play(ac,deley));
		}	
		
		
		public void BGM( TYPE _t  ) {
				AudioClip ac = sndList [_t];
				if(!OnSoundBGM){
						// With background music switched off, the clip is still handed to PlayBgm,
						// only with 0 instead of 1 as the second argument.
						NGUITools.PlayBgm( ac , 0, 1);
				}else{
						NGUITools.PlayBgm( ac , 1, 1);
				}
		}	

}
