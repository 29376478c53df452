/*
 * A connector in the chart that links its parent and child nodes through itself and shows its open
 * state as a full or empty slider.
 */
using UnityEngine;

[System.Serializable]
public class ChartLine : ChartObject {

	public	GameObject	parent = null;
	public	GameObject	child = null;

	public void ChainObject()
	{
		ChartObject obj = null;
		if( parent )
		{
			obj = parent.GetComponent<ChartObject>();
			// Registers this line on both ends, so the graph reads parent node, line, child node
			// in both directions.
			if( obj ) obj.AddChild( gameObject );
		}
		if( child )
		{
			obj = child.GetComponent<ChartObject>();
			if( obj ) obj.AddParent( gameObject );
		}
	}

	public override void	SetOpen( bool isOpen, bool isNextOpen )
	{
		UISlider slider = gameObject.GetComponent<UISlider>();
		if( slider ) 
		{
			if( isOpen ) slider.sliderValue = 1.0f;
			else slider.sliderValue = 0;
		}
	}
}
