// Stand-in for NGUI 2.x input controls and the event camera (UIButtonMessage, UIButtonColor, UIImageButton,
// UICheckbox, UIInput, UISlider, UIScrollBar, UICamera): plain state; clicks arrive as the OnClick/OnPress
// messages that NGUI's camera would send (the player's `tap`).
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	/// Sends functionName to the target (this object when none), with this object as the argument.
	public void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		if (target == null) target = gameObject;
		target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIButtonColor : MonoBehaviour
{
}

public class UIImageButton : MonoBehaviour
{
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;

	/// Whether the button takes touches: its collider's enabled state. A change reapplies the sprite.
	public bool isEnabled
	{
		get
		{
			Collider col = collider;
			return col && col.enabled;
		}
		set
		{
			Collider col = collider;
			if (!col || col.enabled == value) return;
			col.enabled = value;
			ShowSprite(normalSprite);
		}
	}

	void OnPress(bool pressed)
	{
		if (isEnabled) ShowSprite(pressed ? pressedSprite : normalSprite);
	}

	void ShowSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return;
		UISprite sprite = GetComponentInChildren<UISprite>();
		if (sprite != null) sprite.spriteName = name;
	}
}

public class UICheckbox : MonoBehaviour
{
	public delegate void OnStateChange(bool state);

	public OnStateChange onStateChange;

	bool mChecked;

	/// Setting a new state reports it through onStateChange.
	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (mChecked == value) return;
			mChecked = value;
			if (onStateChange != null) onStateChange(value);
		}
	}

	void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}
}

public class UIInput : MonoBehaviour
{
	public UILabel label;
	/// Receives OnSubmit (this object when none).
	public GameObject eventReceiver;

	string mText = "";
	string mDefaultText = "";

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; UpdateLabel(); }
	}

	/// Shown by the label while the text is empty.
	public string defaultText
	{
		get { return mDefaultText; }
		set { mDefaultText = value ?? ""; UpdateLabel(); }
	}

	void Awake()
	{
		if (label == null) label = GetComponentInChildren<UILabel>();
	}

	void UpdateLabel()
	{
		if (label != null) label.text = mText.Length > 0 ? mText : mDefaultText;
	}

	/// Typed characters (as NGUI's camera sends them): '\b' deletes the last one, '\n' or '\r' submits.
	void OnInput(string input)
	{
		foreach (char c in input ?? "")
		{
			if (c == '\b') { if (mText.Length > 0) mText = mText.Substring(0, mText.Length - 1); }
			else if (c == '\n' || c == '\r') { UpdateLabel(); Submit(); }
			else mText += c;
		}
		UpdateLabel();
	}

	/// Sends OnSubmit(text) to the event receiver.
	public void Submit()
	{
		if (eventReceiver == null) eventReceiver = gameObject;
		eventReceiver.SendMessage("OnSubmit", mText, SendMessageOptions.DontRequireReceiver);
	}
}

public class UISlider : MonoBehaviour
{
	float mValue = 1f;

	public float sliderValue { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

public class UIScrollBar : MonoBehaviour
{
	float mValue;

	public float scrollValue { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

/// The camera that sends NGUI's touch messages. Its statics describe the touch being handled.
public class UICamera : MonoBehaviour
{
	public enum ClickNotification { None, Always, BasedOnDelta }

	public class MouseOrTouch
	{
		public Vector2 pos;
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	public static Camera currentCamera;
	public static MouseOrTouch currentTouch = new MouseOrTouch();
	public static int currentTouchID = -1;
	public static RaycastHit lastHit;

	void Awake()
	{
		currentCamera = GetComponent<Camera>();
	}
}
