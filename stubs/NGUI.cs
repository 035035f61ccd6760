// Stand-in for NGUI's widgets: UIWidget, UILabel, UISprite, UISlider, UIAnchor and UIButton (fields only, no drawing).
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;
}

public class UILabel : UIWidget {
	public string text = "";
	public Color gradientTop = Color.white;
	public Color gradientBottom = Color.white;
}

public class UISprite : UIWidget {
	public string spriteName = "";
	public float fillAmount = 1f;
}

public class UISlider : MonoBehaviour {
	public float value;
}

public class UIAnchor : MonoBehaviour {
	public Vector2 relativeOffset;
}

public class UIButton : MonoBehaviour {
	public static UIButton current;

	public bool isEnabled = true;
	public Color defaultColor = Color.white;
	public Color disabledColor = Color.gray;
	public List<System.Action> onClick = new List<System.Action>();

	// A tap: the handlers run with current set to this button; an inactive or disabled button does nothing.
	public void OnClick () {
		if (!gameObject.activeInHierarchy || !isEnabled) {
			return;
		}
		current = this;
		try {
			foreach (System.Action handler in onClick.ToArray()) {
				handler();
			}
		} finally {
			current = null;
		}
	}
}
