/*
 * A costume node in the chart. It caches its child display objects once, adds a click handler that
 * opens the costume detail dialog, and answers whether the player owns the costume and whether it
 * is currently offered. SetOpen then switches the cached children between the open, next-to-open
 * and locked looks.
 */
using UnityEngine;

[System.Serializable]
public class ChartCostume : ChartObject {
	public int	costumeID;

	// キャッシュ
	private	GameObject	cosClose;
	private	GameObject	cosGet;
	private	GameObject	cosLock;
	private	GameObject	costume;
	private	GameObject	foot0;
	private	GameObject	foot1;
	private	GameObject	point0;
	private	GameObject	point1;

	// 初期化済フラグ
	private bool	isInitialized = false;

	// Use this for initialization
	public override void Init()
	{
		// Chart.CheckOpen calls Init on every visit, so this flag keeps the child lookups and the
		// added UIButtonMessage from being repeated.
		if( isInitialized ) return;

		cosClose = gameObject.transform.FindChild("cos_close").gameObject;
		cosGet = gameObject.transform.FindChild("cos_get").gameObject;
		cosLock = gameObject.transform.FindChild("cos_lock").gameObject;
		costume = gameObject.transform.FindChild("costume").gameObject;
		foot0 = gameObject.transform.FindChild("foot0").gameObject;
		foot1 = gameObject.transform.FindChild("foot1").gameObject;
		point0 = gameObject.transform.FindChild("point0").gameObject;
		point1 = gameObject.transform.FindChild("point1").gameObject;
	
		if( costume ) costume.SetActive( true );
		
		// クリックメッセージ
		UIButtonMessage button = gameObject.AddComponent<UIButtonMessage>();
		if( button )
		{
			button.target = gameObject;
			button.functionName = "OnCostumeClick";
		}
		
		isInitialized = true;
	}
	
	public bool	isOpenCostume()
	{ 
		// Owned when the player's data holds a record under this costume ID.
		HeroinCostumeData hd = PlayerData.FindData<HeroinCostumeData>(costumeID);
		return hd != null;
	}
	public bool	isActiveCostume()
	{ 
		HeroinCostumeMaster cd = MasterData.FindMaster<HeroinCostumeMaster>(costumeID);
		// Offered when a master entry exists and the current date falls between its open and end
		// dates.
		return cd != null && DateUtil.IsDateInsideNow(cd.opendate, cd.enddate);
	}
	
	public override void	SetOpen( bool isOpen, bool isNextOpen )
	{
		UISprite	sprite = costume.GetComponent<UISprite>();
		// The sprite name is the ID padded to three digits; for example, 7 gives "007".
		if( sprite ) sprite.spriteName = string.Format("{0:d3}", costumeID);
			
		if( cosClose ) cosClose.SetActive( !isOpen );
		// A closed node shows cos_get when the previous node is open and cos_lock otherwise, and
		// an open node hides all three; the foot and point pairs swap on the same flag.
		if( cosGet ) cosGet.SetActive( !isOpen ? isNextOpen : false );
		if( cosLock ) cosLock.SetActive( !isOpen ?  !isNextOpen : false );
		
		if( foot0 ) foot0.SetActive( !isOpen );
		if( foot1 ) foot1.SetActive( isOpen );
		if( point0 ) point0.SetActive( !isOpen );
		if( point1 ) point1.SetActive( isOpen );
	}
	
	public void OnCostumeClick()
	{
		gDialogDetails.OpenDialog( DialogTitle.CostumeData, costumeID, null );		
	}
}
