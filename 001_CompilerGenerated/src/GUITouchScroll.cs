using System;
using UnityEngine;

/// <summary>
/// A debug list drawn with the immediate-mode GUI: one button row per entry, scrolled by dragging a
/// finger. Subclasses draw each row in DoButton.
/// </summary>
[Serializable]
public class GUITouchScroll : MonoBehaviour
{
	protected float rowHeight = 80f;
	protected int rowCount;
	protected float scrollY;

	public virtual void Update()
	{
		if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved)
		{
			float max = Mathf.Max(0f, rowCount * rowHeight - Screen.height);
			scrollY = Mathf.Clamp(scrollY + Input.GetTouch(0).deltaPosition.y, 0f, max);
		}
	}

	public virtual void OnGUI()
	{
		for (int row = 0; row < rowCount; row++)
		{
			DoButton(row, new Rect(0f, row * rowHeight - scrollY, Screen.width, rowHeight));
		}
	}

	protected virtual void DoButton(int row, Rect buttonRect)
	{
	}
}
