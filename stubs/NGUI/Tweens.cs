// Stand-in for NGUI 2.x tweens (UITweener, TweenAlpha, TweenScale): a tween runs for its duration in
// simulated time, one step per frame, then turns itself off and calls onFinished. A tween that Begin never
// set up (a blank one) changes nothing.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public delegate void OnFinished(UITweener tween);

	public float duration = 1f;
	public OnFinished onFinished;

	float mFactor;
	bool mForward = true;

	void Update()
	{
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		mFactor += mForward ? step : -step;
		bool finished = mForward ? mFactor >= 0.9999f : mFactor <= 0.0001f;
		if (finished) mFactor = mForward ? 1f : 0f;
		Sample(mFactor);
		if (!finished) return;
		enabled = false;
		if (onFinished != null) onFinished(this);
	}

	/// Runs the tween towards its end (forward) or back towards its start.
	public void Play(bool forward)
	{
		mForward = forward;
		enabled = true;
	}

	/// Back to the start of the current direction.
	public void Reset()
	{
		mFactor = mForward ? 0f : 1f;
		Sample(mFactor);
	}

	protected abstract void Sample(float factor);

	/// The tween of that type on the object (added when missing), set to run from the current value.
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		tween.duration = duration;
		tween.mFactor = 0f;
		tween.mForward = true;
		tween.enabled = true;
		return tween;
	}

	/// A tween of no duration shows its end at once and stays off.
	protected void FinishIfInstant()
	{
		if (duration > 0f) return;
		mFactor = 1f;
		Sample(1f);
		enabled = false;
	}
}

/// Fades the UIPanel on its object, else its UIWidget.
public class TweenAlpha : UITweener
{
	float from, to;
	bool begun;

	float value
	{
		get
		{
			UIPanel[] panels = GetComponents<UIPanel>();
			if (panels.Length > 0) return panels[0].alpha;
			UIWidget[] widgets = GetComponents<UIWidget>();
			return widgets.Length > 0 ? widgets[0].color.a : 1f;
		}
		set
		{
			UIPanel[] panels = GetComponents<UIPanel>();
			if (panels.Length > 0) { panels[0].alpha = value; return; }
			UIWidget[] widgets = GetComponents<UIWidget>();
			if (widgets.Length == 0) return;
			Color c = widgets[0].color;
			c.a = value;
			widgets[0].color = c;
		}
	}

	protected override void Sample(float factor) { if (begun) value = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = Begin<TweenAlpha>(go, duration);
		tween.from = tween.value;
		tween.to = alpha;
		tween.begun = true;
		tween.FinishIfInstant();
		return tween;
	}
}

/// Scales its object's transform.
public class TweenScale : UITweener
{
	Vector3 from, to;
	bool begun;

	protected override void Sample(float factor) { if (begun) transform.localScale = Vector3.Lerp(from, to, factor); }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = Begin<TweenScale>(go, duration);
		tween.from = go.transform.localScale;
		tween.to = scale;
		tween.begun = true;
		tween.FinishIfInstant();
		return tween;
	}
}
