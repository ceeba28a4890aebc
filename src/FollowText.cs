/*
 * Keeps a UI element over a world point by projecting it through the game camera into the UI
 * camera. The point is either a Transform or a fixed position, raised by one unit. Children are
 * shown only while the point is in front of the camera and, when disableIfInvisible is set, inside
 * the viewport.
 */
using UnityEngine;

public class FollowText : MonoBehaviour {
	
	bool Follow;
	UISprite sp;
	public bool bInit = false;
	

	
	
	public Camera gameCamera;
	public Camera uiCamera;
	
	public Transform Tm_Target;
	public Vector3 Pos_Target;
	
	Transform mTrans;
	bool mIsVisible;
	
	public bool disableIfInvisible = true;
	
	
	Vector3 TargetPos;
	float StartTime;
	bool bStart;
	

	void Awake () {
		mTrans = transform;
	}
	
	void Start () {
		
		// Cameras that are not assigned are found by layer: the game camera from the target's
		// layer, the UI camera from this object's layer.
		gameCamera = (gameCamera == null && Tm_Target != null) ? NGUITools.FindCameraForLayer(Tm_Target.gameObject.layer) : gameCamera;
		uiCamera = (uiCamera == null) ? NGUITools.FindCameraForLayer(gameObject.layer) : uiCamera;
		
		TargetPosUpdate();
		
		isFollow();
	}
	
	public void TargetPosUpdate()
	{
		
		if(Tm_Target != null){
			TargetPos = Tm_Target.transform.position;
			// Follow is set only when a Transform is given, so a fixed Pos_Target is not re-read
			// every frame.
			Follow = true;
		}else{
			TargetPos = Pos_Target;
		}
		TargetPos.y += 1;
	}	
	
	void OnEnable(){
		TargetPosUpdate();
		isFollow();
	}
	
	void Update()
	{
		if(Follow){
			TargetPosUpdate();
		}
		isFollow();
	}
	void isFollow()
	{
		if (gameCamera == null || uiCamera == null) 
		{
			// Without both cameras the element is parked 1000 units up, out of view.
			transform.localPosition = new Vector3(0,1000,0);
			return;
		}
		
		Vector3 pos = gameCamera.WorldToViewportPoint(TargetPos);

		bool isVisible = (gameCamera.isOrthoGraphic || pos.z > 0f) &&
			(!disableIfInvisible || (pos.x > 0f && pos.x < 1f && pos.y > 0f && pos.y < 1f));
		
		// Children are toggled only when visibility changes; mIsVisible starts false, so the first
		// visible frame turns them on.
		if (mIsVisible != isVisible)SetVisible(isVisible);
		
		if (isVisible)
		{
			transform.position = uiCamera.ViewportToWorldPoint(pos);
			pos = mTrans.localPosition;
			// Position is floored to whole local units.
			pos.x = Mathf.FloorToInt(pos.x);
			pos.y = Mathf.FloorToInt(pos.y);
			pos.z = 0f;
			mTrans.localPosition = pos;
		}
		OnUpdate(isVisible);
	}
	
	void SetVisible (bool val)
	{
		mIsVisible = val;

		for (int i = 0, imax = mTrans.childCount; i < imax; ++i)NGUITools.SetActive(mTrans.GetChild(i).gameObject, val);
	}	
	
	protected virtual void OnUpdate (bool isVisible) { }
}
