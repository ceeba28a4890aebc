// Stand-in for NGUI's widgets and buttons: UIRect, UIWidget, UILabel, UISprite, UIScrollBar, UIButton, UIButtonScale.
using System.Collections.Generic;
using UnityEngine;

public class UIRect : MonoBehaviour
{
	// The nearest UIRect above this one.
	public UIRect parent
	{
		get
		{
			for (Transform t = transform.parent; t != null; t = t.parent) { UIRect r = t.GetComponent<UIRect>(); if (r != null) return r; }
			return null;
		}
	}
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int width = 100, height = 100;
	public void SetDimensions(int w, int h) { width = w; height = h; }
}

public class UILabel : UIWidget { public string text = ""; }

public class UISprite : UIWidget
{
	public string spriteName;
	public float fillAmount = 1f;
}

public class UIScrollBar : MonoBehaviour { public float barSize = 1f; }

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public Color defaultColor = Color.white;
	string normal;

	// As in NGUI, the button shows its normal sprite on the sprite it drives.
	public string normalSprite
	{
		get { return normal; }
		set { normal = value; UISprite sp = GetComponent<UISprite>(); if (sp != null) sp.spriteName = value; }
	}

	// NGUI sends OnClick to the pressed object; a disabled button ignores it.
	void OnClick() { if (enabled) EventDelegate.Execute(onClick); }
}

public class UIButtonScale : MonoBehaviour { }
