/*
 * Drives one UI row for a heroine costume and the chain of voice unlocks that hang off it.
 * SetCostume picks the thumbnail by costume type and checks ownership. It then walks the
 * item-condition chain one voice at a time, marking each voice as owned, obtainable or locked, and
 * records the next obtainable item and its stat requirements. Unless everything in the chain is
 * owned, it fills the requirement labels and sliders against the current heroine's stats. The need
 * properties give those requirements net of the equipped costume's bonuses, and the get button and
 * favorite checkbox are forwarded to delegates the owner assigns.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class CostumeGet : MonoBehaviour
{
	//--- インスペクタ設定用（UI部品リンク）
	public UILabel				costumeNameLabel;
	public GameObject			costumeThumbMoveObject;
	public GameObject			costumeThumbStudyObject;
	public GameObject			costumeThumbGirlsObject;
	public GameObject[]			voiceObject;
	/// <summary>
	/// Voice masters found by the chain walk, one per voiceObject slot; sized in Awake, so
	/// voiceObject must be linked before Awake and keep its length.
	/// </summary>
	HeroinVoiceMaster[]			mVoice;
	int							mVoiceCount;
	public UILabel				moveLabel;
	public UILabel				studyLabel;
	public UILabel				girlsLabel;
	public UISlider				moveSlider;
	public UISlider				studySlider;
	public UISlider				girlsSlider;
	public UICheckbox			favoriteCheckBox;
	public UISprite				progressLineSprite;
	public UIAtlas[]			costumeAtlas;

	//--- その他
	public delegate void OnCostumeGet( CostumeGet drop );
	public OnCostumeGet			onCostumeGet;
	public delegate void OnCostumeFavorite( CostumeGet drop, bool favo );
	public OnCostumeFavorite	onCostumeFavorite;

	//--- 内部データ
	HeroinCostumeMaster			mMaster;
	HeroinItemConditionMaster	mCondition;
	HeroinCostumeMaster			mEquipCostume;
	/// <summary>
	/// 1 means a voice is the next obtainable item and 2 means the costume. It is set to 2 only for
	/// an unowned costume, so an owned costume with no obtainable voice keeps the value left by the
	/// previous call.
	/// </summary>
	int							mGetType = 2;
	/// <summary>
	/// Master ID of that obtainable item; -1 until one is found.
	/// </summary>
	int							mGetID = -1;
	int							mCostumeWithVoiceID = -1;
	/// <summary>
	/// First costume-type condition reached at the end of the voice chain; reset on every
	/// SetCostume call.
	/// </summary>
	int							mNextCostumeID = -1;
	int							mNeedMove;
	int							mNeedStudy;
	int							mNeedGirls;

	public HeroinCostumeMaster	master {
		get { return mMaster; }
	}
	public int	getType {
		get { return mGetType; }
	}
	public string	getTypeName {
		get { return (mGetType==1) ? "ボイス" : "コスチューム"; }
	}
	public int	getID {
		get { return mGetID; }
	}
	public int	costumeWithVoiceID {
		get { return mCostumeWithVoiceID; }
	}
	public int	nextCostumeID {
		get { return mNextCostumeID; }
	}
	public bool	favorite {
		get {
			return favoriteCheckBox && favoriteCheckBox.isChecked;
		}
		set {
			if (favoriteCheckBox) favoriteCheckBox.isChecked = value;
		}
	}

	public void	Awake()
	{
		mVoice = new HeroinVoiceMaster[voiceObject.Length];
	}
	
	/// <summary>
	/// Requires a non-null costume, a linked costumeAtlas entry for heroin_master_id (1-based), and
	/// "on_"/"off_" child objects under each thumbnail. Returns false only when costume_type is not
	/// 1, 2 or 3, or the matching thumbnail is not linked.
	/// </summary>
	public		bool	SetCostume( HeroinCostumeMaster costume, HeroinItemConditionMaster condition, HeroinCostumeMaster equipCostume )
	{
		mMaster = costume;
		mCondition = condition;
		mEquipCostume = equipCostume;
		mNextCostumeID = -1;

		if (costumeNameLabel) costumeNameLabel.text = costume.name;

		GameObject	thumbObject = null;
		if( mMaster.costume_type == 1 ) thumbObject = costumeThumbMoveObject;
		if( mMaster.costume_type == 2 ) thumbObject = costumeThumbStudyObject;
		if( mMaster.costume_type == 3 ) thumbObject = costumeThumbGirlsObject;
		if (!thumbObject) return false;
		
		// All three thumbnail objects must be linked, because each one is dereferenced here.
		costumeThumbMoveObject.SetActive( costumeThumbMoveObject == thumbObject );
		costumeThumbStudyObject.SetActive( costumeThumbStudyObject == thumbObject );
		costumeThumbGirlsObject.SetActive( costumeThumbGirlsObject == thumbObject );
		
		bool	own = false;
		// プレイヤーデータ ← プレイヤーが所持しているヒロインコスチュームデータリスト
		Dictionary<int, PlayerDataBase>	ownDatas = PlayerData.FindDatas<HeroinCostumeData>();
		if (ownDatas != null) {
			foreach( HeroinCostumeData	d in ownDatas.Values ) {
				if (d.heroin_costume_master_id == costume.heroin_costume_master_id) {
					own = true;
					break;
				}
			}
		}
		thumbObject.transform.FindChild( "on_" ).gameObject.SetActive( own );
		thumbObject.transform.FindChild( "off_" ).gameObject.SetActive( !own );

		// The progress bar is 0 for an unowned costume and 0.2 for an owned one. It then becomes
		// 0.45 + 0.2 × slot for each owned voice; for example, owned voices in slots 0 and 1 leave
		// it at 0.65.
		if (progressLineSprite) progressLineSprite.fillAmount = 0;
		
		GameObject	costumeObject;
		UISprite	costumeSprite;
		if (own) {
			costumeObject = thumbObject.transform.FindChild( "on_/costume_" ).gameObject;
			if (costumeObject) {
				costumeSprite = costumeObject.GetComponent<UISprite>();
				if (costumeSprite) {
					costumeSprite.atlas = costumeAtlas[ costume.heroin_master_id-1 ];
					// Sprite names are the costume ID padded to three digits, so ID 7 becomes
					// "007".
					costumeSprite.spriteName = string.Format( "{0:d3}", costume.heroin_costume_master_id );
				}
			}
			if (progressLineSprite) progressLineSprite.fillAmount = 0.2f;
		} else {
			costumeObject = thumbObject.transform.FindChild( "off_/costume_" ).gameObject;
			if (costumeObject) {
				costumeSprite = costumeObject.GetComponent<UISprite>();
				if (costumeSprite) {
					costumeSprite.atlas = costumeAtlas[ costume.heroin_master_id-1 ];
					costumeSprite.spriteName = string.Format( "{0:d3}", costume.heroin_costume_master_id );
				}
			}
			thumbObject.transform.FindChild( "off_/cos_get" ).gameObject.SetActive( true );
			thumbObject.transform.FindChild( "off_/cos_lock" ).gameObject.SetActive( false );
			mGetType = 2;
			mGetID = costume.heroin_costume_master_id;
		}
		// Stays true only if the costume and every visited voice are owned.
		bool	have = own;
		mNeedMove = costume.move_need;
		mNeedStudy = costume.study_need;
		mNeedGirls = costume.girls_need;
		
		for( int i=0; i<voiceObject.Length; i++ ) {
			voiceObject[ i ].SetActive( false );
			mVoice[ i ] = null;
		}
		mVoiceCount = 0;
		
		if (condition != null) {
			Dictionary<int, BasicMasterData>	items = MasterData.GetMastersDictionary<HeroinItemConditionMaster>();
			if (items != null) {
				// Follows the chain while the current condition is a voice (type 1). It stops when
				// the slots run out, a voice master is missing, or the current condition has no
				// successor.
				while( condition.heroin_item_type == 1 ) {
					if (mVoiceCount >= voiceObject.Length) { // 最大数オーバー
						break;
					}
					mVoice[ mVoiceCount ] = MasterData.FindMaster<HeroinVoiceMaster>( condition.heroin_item_master_id );
					if (mVoice[ mVoiceCount ] != null) {
						voiceObject[ mVoiceCount ].SetActive( true );
					} else {
						break; // 見つからない場合は終了
					}
					
					// プレイヤーデータ ← プレイヤーが所持しているヒロインボイスデータリスト
					bool	ownPrev = own;
					own = false;
					if (ownPrev) {
						Dictionary<int, PlayerDataBase>	ownVoices = PlayerData.FindDatas<HeroinVoiceData>();
						if (ownVoices != null) {
							foreach( HeroinVoiceData	d in ownVoices.Values ) {
								if (d.heroin_voice_master_id == mVoice[ mVoiceCount ].heroin_voice_master_id) {
									own = true;
									break;
								}
							}
						}
					}
					
					// 表示スタイル
					bool	voice_gift = false;
					bool	voice_gift_disp = false;
					bool	voice_locked = false;
					if (own) {
						voice_gift = true; // 所持(取得済み)
					} else if (ownPrev) {
						voice_gift_disp = true; // 未所持(取得可能)
						// The voice's requirements replace the costume's, so the labels and the
						// need properties describe this voice.
						mGetType = 1;
						mGetID = mVoice[ mVoiceCount ].heroin_voice_master_id;
						mNeedMove = mVoice[ mVoiceCount ].move_need;
						mNeedStudy = mVoice[ mVoiceCount ].study_need;
						mNeedGirls = mVoice[ mVoiceCount ].girls_need;
					} else {
						voice_locked = true; // 未所持鍵付
					}
					voiceObject[ mVoiceCount ].transform.FindChild( "cos_voice_01" ).gameObject.SetActive( voice_gift );
					voiceObject[ mVoiceCount ].transform.FindChild( "cos_voice_02" ).gameObject.SetActive( voice_gift_disp );
					voiceObject[ mVoiceCount ].transform.FindChild( "cos_voice_03" ).gameObject.SetActive( voice_locked );
					
					if (own) {
						if (progressLineSprite) progressLineSprite.fillAmount = 0.45f + 0.2f * mVoiceCount;
					} else {
						have = false;
					}

					mVoiceCount++;
					
					// 下位(親)データがあるか
					bool	hasParentMaster = false;
					// The successor is the condition whose prerequisite matches the current item;
					// the first match in dictionary order wins.
					foreach( HeroinItemConditionMaster m in items.Values ) {
						if (m.condition_item_type == condition.heroin_item_type && m.condition_item_id == condition.heroin_item_master_id) {
							condition = m;
							hasParentMaster = true;
							break;
						}
					}
					if (hasParentMaster) {
						// A type-2 successor also ends the loop, because the while test requires
						// type 1.
						if (mNextCostumeID < 0 && condition.heroin_item_type == 2) mNextCostumeID = condition.heroin_item_master_id;
					} else {
						break;
					}
				}
			}
		}
		
		// Plain assignment, so repeated SetCostume calls replace the handler instead of stacking
		// it.
		if (favoriteCheckBox) favoriteCheckBox.onStateChange = OnCheckboxStateChange;

		// Fully collected rows return before the stats and sliders are set, so those keep their
		// earlier values.
		if (have) return true; // 所持しているコスチュームは購入データよりも優先

		// マスターデータ ← ボイスマスターリスト
		mCostumeWithVoiceID = -1;
		// Finds a voice master whose ID equals this costume's ID, with voice_get_type 3 and
		// mood_need 0; if several match, the last one wins.
		if (mGetType == 2) {
			Dictionary<int, BasicMasterData>	vmasters = MasterData.GetMastersDictionary<HeroinVoiceMaster>();
			foreach( HeroinVoiceMaster m in vmasters.Values ) {
				if (m.heroin_voice_master_id == (int)this.costumeID && m.voice_get_type == 3 && m.mood_need == 0) mCostumeWithVoiceID = m.heroin_voice_master_id;
			}
		}

		// Player.GetInstance() and its current_heroin must be non-null here, because hd is read
		// whenever a requirement is positive.
		Player	player = Player.GetInstance();
		HeroinData	hd = player.current_heroin;
		float		val;
		int			need;
		
		need = mNeedMove;
		if (moveLabel) {
			moveLabel.text = need.ToString();
			// The label shows the raw need with the bonus in parentheses, such as "30(-5)", while
			// needMove returns the net 25.
			if (mEquipCostume != null) moveLabel.text += string.Format( "(-{0})", mEquipCostume.move_equip_bonus );
		}
		if (moveSlider) {
			val = 0;
			if (need > 0) {
				// Stat-to-need ratio capped at 1; for example, move_value 15 against need 30 gives
				// 0.5. A need of 0 leaves the slider empty.
				val = (float)hd.move_value / (float)need;
				if (val > 1) val = 1;
			}
			moveSlider.sliderValue = val;
		}
		
		need = mNeedStudy;
		if (studyLabel) {
			studyLabel.text = need.ToString();
			if (mEquipCostume != null) studyLabel.text += string.Format( "(-{0})", mEquipCostume.study_equip_bonus );
		}
		if (studySlider) {
			val = 0;
			if (need > 0) {
				val = (float)hd.study_value / (float)need;
				if (val > 1) val = 1;
			}
			studySlider.sliderValue = val;
		}
		
		need = mNeedGirls;
		if (girlsLabel) {
			girlsLabel.text = need.ToString();
			if (mEquipCostume != null) girlsLabel.text += string.Format( "(-{0})", mEquipCostume.girls_equip_bonus );
		}
		if (girlsSlider) {
			val = 0;
			if (need > 0) {
				val = (float)hd.girls_value / (float)need;
				if (val > 1) val = 1;
			}
			girlsSlider.sliderValue = val;
		}

		return true;
	}

	/// <summary>
	/// Returns an empty string when no master is set and a boxed int otherwise, so callers must
	/// handle both types.
	/// </summary>
	public object	costumeID {
		get {
			return (mMaster == null) ? string.Empty : (object)mMaster.heroin_costume_master_id;
		}
	}
	public string	costumeName {
		get {
			return (mMaster == null) ? string.Empty : mMaster.name;
		}
	}

	public int	conditionID {
		get {
			// 0 when the row has no condition.
			return (mCondition == null) ? 0 : mCondition.heroin_item_condition_master_id;
		}
	}

	/// <summary>
	/// Net requirement after the equipped costume's bonus, floored at 0: a need of 10 with a bonus
	/// of 15 gives 0. This uses the voice's numbers when a voice is the obtainable item.
	/// </summary>
	public int	needMove {
		get {
			if (mMaster != null) {
				int	val = mNeedMove;
				if (mEquipCostume != null) val -= mEquipCostume.move_equip_bonus;
				if (val < 0) val = 0;
				return val;
			}
			return 0;
		}
	}

	public int	needStudy {
		get {
			if (mMaster != null) {
				int	val = mNeedStudy;
				if (mEquipCostume != null) val -= mEquipCostume.study_equip_bonus;
				if (val < 0) val = 0;
				return val;
			}
			return 0;
		}
	}

	public int	needGirls {
		get {
			if (mMaster != null) {
				int	val = mNeedGirls;
				if (mEquipCostume != null) val -= mEquipCostume.girls_equip_bonus;
				if (val < 0) val = 0;
				return val;
			}
			return 0;
		}
	}

	//--- 取得ボタンがクリックされたイベント
	public void	OnGetClick()
	{
		// Passes this row to the owner; does nothing when no handler is assigned.
		if (onCostumeGet != null) onCostumeGet( this );
	}

	//--- チェックボックスが値が変更されたイベント
	public void	OnCheckboxStateChange( bool state )
	{
		// Only relays the new state; saving it through CostumeFavorite is left to the handler.
		if (onCostumeFavorite != null) onCostumeFavorite( this, state );
	}
}
