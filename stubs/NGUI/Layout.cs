// Stand-in for NGUI 2.x layout and scrolling (UIGrid, UIDraggablePanel, UIDragPanelContents): the grid
// lays its children out by plain arithmetic; the panel is never dragged, so it holds only its settings.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted;
	public bool repositionNow;

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	/// Lays the active children out in rows of maxPerLine (one row when 0), left to right and
	/// downwards, cellWidth × cellHeight apart; sorted by name when `sorted` is set.
	public void Reposition()
	{
		var children = new List<Transform>();
		foreach (Transform child in transform)
			if (child.gameObject.activeSelf) children.Add(child);
		if (sorted) children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		int x = 0, y = 0;
		foreach (Transform child in children)
		{
			child.localPosition = new Vector3(cellWidth * x, -cellHeight * y, child.localPosition.z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

public class UIDraggablePanel : MonoBehaviour
{
	public bool disableDragIfFits;
	/// Where the content goes on ResetPosition, relative to the panel (0..1 on each axis).
	public Vector2 relativePositionOnReset = Vector2.zero;

	/// Nothing here drags the content, so it is always at its reset place already.
	public void ResetPosition()
	{
	}
}

public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;
}
