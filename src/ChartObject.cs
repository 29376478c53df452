/*
 * Base node of the chart graph. It holds the chart context stamped on by Chart and the two-way
 * parents and childs lists that Chart walks, and subclasses override Init and SetOpen.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ChartObject : MonoBehaviour {
	[HideInInspector]
	public Chart.ChartType	chartType = Chart.ChartType.Move;
	[HideInInspector]
	public int				heroinID;
	[HideInInspector]
	public int				heroinCostumeID;

	public ArrayList		parents = null;
	public ArrayList		childs = null;
	
	public ChartObject()
	{
		parents = new ArrayList();
		childs = new ArrayList();
	}

	// ツリー作成
	public void AddParent(GameObject obj)
	{
		// Duplicates are checked only in this object's own list; the mirrored add to the other
		// node's childs happens without a check.
		bool isHit = false;
		for( int i=0; i < parents.Count; i++ )
		{
			if( parents[i] == obj ) 
			{
				isHit = true; break;
			}
		}
		if( !isHit ) 
		{
			parents.Add( obj );

			// 子の方にも追加
			ChartObject chart = obj.GetComponent<ChartObject>();
			if( chart )
			{
				chart.childs.Add(gameObject);
			}
		}
	}
	
	public void AddChild(GameObject obj)
	{
		bool isHit = false;
		for( int i=0; i < childs.Count; i++ )
		{
			if( childs[i] == obj ) 
			{
				isHit = true; break;
			}
		}
		if( !isHit ) 
		{
			childs.Add( obj );
			
			// 親の方にも追加
			ChartObject chart = obj.GetComponent<ChartObject>();
			if( chart )
			{
				chart.parents.Add(gameObject);
			}
		}
	}
	
	// 初期化処理、上位クラスによってオーバーライドしてね
	public virtual void	Init() {}
	// 開放したかどうかを教える、上位クラスによってオーバーライドしてね
	public virtual void	SetOpen( bool isOpen, bool isNextOpen ) {}
}
