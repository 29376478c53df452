using System;
using UnityEngine;

/// <summary>
/// A debug list drawn with the immediate-mode GUI. Subclasses draw each row in DoButton.
/// </summary>
[Serializable]
public class GUITouchScroll : MonoBehaviour
{
	public virtual void Update()
	{
	}

	public virtual void OnGUI()
	{
	}

	protected virtual void DoButton(int row, Rect buttonRect)
	{
	}
}
