/*
 * Displays one costume slot. SetCostume takes a master entry and the player's data for it, picks
 * the atlas and sprites, and enables the click collider only for an owned costume that isn't being
 * worn. Clicks reach OnChangeClick, which hands this component to onCostumeChange.
 */
using UnityEngine;

[System.Serializable]
public class Costume : MonoBehaviour {
	
	/// <summary>
	/// 衣装のスプライト
	/// </summary>
	public	UISprite	costumeSprite;
	public	UISprite	closeSprite;
	public	GameObject	closeObject;
	public	GameObject	equipObject;
	public	UIAtlas[]	costumeAtlas;
	
	public delegate void OnCostumeChange( Costume costume );
	public	OnCostumeChange	onCostumeChange;
	
	/// <summary>
	/// 衣装マスター情報（IDを入れる）
	/// </summary>
	private HeroinCostumeMaster	mMaster;
	public HeroinCostumeMaster	master
	{ get{ return mMaster; } }
	
	/// <summary>
	/// 衣装データ情報（NULLが入る場合は無効中の状態）
	/// </summary>
	private HeroinCostumeData	mData;
	public HeroinCostumeData	data
	{ get{ return mData; } }

	/// <summary>
	/// 衣装ID
	/// </summary>
	public int					costumeID
	{
		get{ return mMaster == null ? 0 : mMaster.heroin_costume_master_id; }
	}
	
	/// <summary>
	/// 装着しているか
	/// </summary>
	public bool					isEquip
	{
		get{
			if( mData != null ) {
				// The owning heroine is looked up by the master's heroin ID, and the costume
				// counts as worn when its ID equals that heroine's costume_id; without player data
				// it is never worn.
				HeroinData hd = (HeroinData)Player.GetInstance().heroins[mMaster.heroin_master_id];
				return costumeID == hd.costume_id;
			}
			return false;
		}
	}
	
	public void	SetCostume( HeroinCostumeMaster costume, HeroinCostumeData cosData )
	{
		mMaster = costume;
		
		if( mMaster != null && costumeSprite )
		{
			// Atlases are indexed from zero by heroin ID, so heroin 1 uses costumeAtlas[0]; the
			// sprite name pads the costume ID to three digits.
			costumeSprite.atlas = costumeAtlas[ mMaster.heroin_master_id - 1 ];
			costumeSprite.spriteName = string.Format("{0:d3}", mMaster.heroin_costume_master_id);
		}
		if( mMaster != null && closeSprite )
		{ 
			// For example, costume type 3 gives "cos_03_02".
			closeSprite.spriteName = string.Format("cos_{0:d2}_02", mMaster.costume_type);
		}		
		
		mData = cosData;
		if( mData != null )
		{
			// コストームの解放は装着はできない
			if( !isEquip ) transform.collider.enabled = true;
			else transform.collider.enabled = false;

			// An owned costume hides the closed cover and shows the equip marker only when worn,
			// with its collider disabled so the worn costume can't be picked again.
			if( closeObject ) closeObject.SetActive( false );
			if( equipObject ) equipObject.SetActive( isEquip );
		}
		else // データがない場合は外す
		{ 
			// Without player data the costume is shown closed and can't be clicked.
			transform.collider.enabled = false;
			if( closeObject ) closeObject.SetActive( true );
			if( equipObject ) equipObject.SetActive( false );
		}
	}
	
	public void	OnChangeClick()
	{ 
		if( onCostumeChange != null ){ onCostumeChange( this ); }
	}
	
	/// <summary>
	/// Empty when no master entry is set.
	/// </summary>
	public string costumeName
	{ get{ return mMaster == null ? string.Empty : mMaster.name; } }
}
