/*
 * Builds and evaluates a chart of costume and voice nodes, joined by line objects, for one
 * heroine. Awake first links every ChartLine under each root's parent into a two-way graph. It
 * then walks the graph from each root twice: SetCostume stamps the chart type, heroine and costume
 * ID onto every node, and CheckOpen decides which nodes are unlocked or shown and calls Init and
 * SetOpen on each. Linking has to come first, because both walks follow the childs lists it fills.
 */
using UnityEngine;

[System.Serializable]
public class Chart : MonoBehaviour {
	public enum ChartType {
		Move,	// 劇場で見る
		Study,	// 図鑑
		Girls,	// 女の子一覧
		Limited,// 限定
	}
	public ChartType	chartType = ChartType.Move;

	public int	heroinID;

	public GameObject[]		rootCostume = null;

	public void Awake()
	{
		// Every line under the root's parent is chained. Chaining a line again adds nothing,
		// because AddChild and AddParent skip entries that are already present.
		foreach( GameObject obj in rootCostume )
		{
			// ラインでノードを繋いでおく
			Transform parent = obj.transform.parent;
			foreach( Transform child in parent )
			{
				ChartLine line = child.gameObject.GetComponent<ChartLine>();
				if( line )
				{
					line.ChainObject();
				}
			}

			// コスチュームの設定
			SetCostume( obj, 0 );
			// 開放状態の設定
			CheckOpen( obj, true, true, true );
		}
	}


	
	private void SetCostume( GameObject obj, int costumeID )
	{
		// 空ならやめる
		if( !obj ) return;

		// コスチュームデータの取得
		int id = costumeID;
		// A node with its own ChartCostume uses that ID, while other nodes such as lines and
		// voices inherit the ID passed down; for example, a voice behind costume 5 gets 5.
		ChartCostume costume = obj.GetComponent<ChartCostume>();
		if( costume ) id = costume.costumeID;
		
		//　ノードにコスチュームIDを教える
		ChartObject normal = obj.GetComponent<ChartObject>();
		if( normal ) 
		{
			normal.chartType = chartType;
			normal.heroinID = heroinID;
			normal.heroinCostumeID = id;

			// 子ノードの探索
			foreach( object child in normal.childs )
			{
				SetCostume( (GameObject)child, id );
			}
		}
	}

	// Parentの場所から起動状態を再起で探索する
	private void CheckOpen( GameObject obj, bool isPrevOpen, bool isPrevActive, bool isRoot )
	{
		// 空ならやめる
		if( !obj ) return;

		// Nodes without costume or voice data inherit both flags from their parent, so a line is
		// open and shown exactly when the node before it is.
		bool isOpen = isPrevOpen;
		bool	isActive = isPrevActive;

		// コスチュームデータの取得
		ChartCostume costume = obj.GetComponent<ChartCostume>();
		if( costume )
		{
			// Open means the player holds the costume; active also covers costumes whose master
			// entry is inside its date window.
			isOpen = costume.isOpenCostume();
			// 解放データだけどマスターに存在しない幽霊データを除くか
			isActive = isOpen || costume.isActiveCostume();
			
			// ひとつ前のノードが有効ブランチで開いてない場合は閉じていこう
			if( isPrevActive && !isActive ) { HideParents( obj ); }
			// 限定ページだったら
			if( isRoot && chartType == ChartType.Limited )
			{
				// On a Limited chart the root's parent shows its caption child, and the parent
				// itself is hidden when the root costume is neither open nor active.
				GameObject root = obj.transform.parent.gameObject;
				if( root )
				{
					Transform caption = root.transform.FindChild( "caption" );
					if( caption && caption.gameObject ) caption.gameObject.SetActive( true );

					// ブランチが空っぽなら限定Pager先も隠していいかも	
					if( !isOpen && !isActive ) root.SetActive( false );
				}
			}
		}
		
		// ボイスデータの取得
		ChartVoice voice = obj.GetComponent<ChartVoice>();
		// A voice node is open only when the player owns the voice; whether it is shown still
		// comes from its parent branch.
		if( voice ) isOpen = voice.isOpenVoice();
		
		//　ノードに開閉状態を示唆し、子ノードに伝える
		ChartObject normal = obj.GetComponent<ChartObject>();
		if( normal )
		{
			// Init runs before SetOpen because the subclasses' SetOpen uses objects that Init
			// caches. Passing isPrevOpen lets a closed node choose between its next-to-open look
			// and its locked look.
			obj.SetActive( isActive );
			normal.Init();
			normal.SetOpen( isOpen, isPrevOpen );
			
			// 子ノードの探索
			foreach( object child in normal.childs )
			{
				CheckOpen( (GameObject)child, isOpen, isActive, false );
			}
		}
	}
	
	// 再帰に使う非表示コード
	void HideParents( GameObject obj )
	{
		// Walks upward through parents that are lines, deactivating each one and continuing from
		// it, and stops at the first parent that isn't a line.
		ChartObject normal = obj.GetComponent<ChartObject>();
		if( normal )
		{
			// 親ノードがライン
			foreach( object parent in normal.parents )
			{
				GameObject parentObject = (GameObject)parent;
				ChartLine line = parentObject.GetComponent<ChartLine>();
				if( line )
				{
					// ラインは消す
					parentObject.SetActive( false );
					// さらに親のラインがあるかどうか
					HideParents( parentObject );
				}
				else
				{
					// ラインがない場合はブランチの有無で知る
					// ラインがあってもラインを消してラインがなくなった時だけ消える
					break;
				}
			}
		}
	}
}
