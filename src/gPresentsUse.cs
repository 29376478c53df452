/*
 * Plays the item-use presentation. One gadget instance is looked up by scene name through
 * GadgetManager, and it is created on first use or reused after that. PlayGadget passes it an item
 * id before showing it, and Init resets the end flag and sets the item sprite. The animation then
 * calls OnAnimationEvent, which sends shining effects toward the matching gParameter gauge and
 * later raises its counters. isPlaying stays true until ParamUpEffectPlay sets isEffectEnd and the
 * animation stops, so callers can poll it to wait for the whole sequence.
 */
using UnityEngine;
using System;

[Serializable]
public class gPresentsUse : GadgetBase
{
	//----------------------------------------------------------------------------
	// publics.
	//----------------------------------------------------------------------------

	public static void ShowGadget()
	{
		gPresentsUse gadget = GetInstance();
		
		if( gadget == null )
		{
			// When no instance exists, Show runs from the creation callback, so the gadget is
			// shown only after GadgetManager has built it.
			GadgetManager.GetInstance().CreateGadget( GADGET_SCENE_NAME, ( x ) => { ( x as gPresentsUse ).Show(); } );					
		} else {
			gadget.Show();
		}	
	}	
		
	public static void ShowGadget( Action<gPresentsUse> initcb )
	{
		gPresentsUse gadget = GetInstance();
		
		if( gadget == null )
		{
			// The init callback runs before Show on both paths, so setup such as Init(itemID) from
			// PlayGadget is in place when showing starts.
			GadgetManager.GetInstance().CreateGadget( GADGET_SCENE_NAME, ( x ) => { initcb( x as gPresentsUse ); x.Show(); } );					
		} else {			
			initcb( gadget as gPresentsUse );
			gadget.Show();
		}	
	}	

	public static void HideGadget( bool destroy )
	{
		gPresentsUse gadget = GetInstance();
		
		if( gadget != null )
		{
			gadget.Hide( destroy );
		}
	}	
	
	public static void HideGadget()
	{
		HideGadget( false );
	}

	public static gPresentsUse GetInstance()
	{
		gPresentsUse gadget = GadgetManager.GetInstance().GetGadgetObject( GADGET_SCENE_NAME ) as gPresentsUse;
		
		return gadget;
	}
	
	public static bool IsValidGadget
	{
		get
		{
			return GadgetManager.GetInstance().IsValidGadget( GADGET_SCENE_NAME );
		}
	}

	public static bool IsShowStableGadget
	{
		get
		{
			gPresentsUse gadget = GetInstance();
			return gadget != null && gadget.IsStable && gadget.IsShow;	
		}
	}
	
	public override string GetGadgetName()
	{
		return GADGET_SCENE_NAME;	
	}
	
	public static void PlayGadget( int itemID )
	{		
		ShowGadget( ( gadget ) => { gadget.Init( itemID ); } );
	}
	
	public static void DestroyGadget()
	{
		GadgetManager.GetInstance().DestroyGadget( GADGET_SCENE_NAME );
	}

	// プレゼント演出中かどうか
	public static bool isPlaying
	{
		get{
			gPresentsUse gadget = GetInstance();
			if( gadget )
			{
				// Either condition counts as playing. The effect flag is set only by
				// ParamUpEffectPlay, so a live gadget that has not reached that event still
				// reports true after its animation has stopped.
				if( !gadget.isEffectEnd || gadget.IsAnimationPlaying() )
				{
					return true;
				}
			}
			return false;
		}
	}

	public void Init( int itemID )
	{
		isEffectEnd = false;
		
		item = MasterData.FindMaster<ItemMaster>( itemID );
		
		// Sprite names follow the item master id, so id 42 gives "item_id42". With no master row
		// or no sprite, the previous sprite stays.
		if( item!= null && itemSprite )
			itemSprite.spriteName = string.Format( "item_id{0}", item.item_master_id );
	}

	// アニメーションが再生中ならTrue
	public bool IsAnimationPlaying()
	{
		if( animationObject )
		{
			Animation animation = animationObject.GetComponent<Animation>();
			return animation.isPlaying;
		}
		return false;
	}

    // Animationイベントから呼ばれる
	public void OnAnimationEvent( int id )
	{
		if( id == ANIMATION_SHINING_EFFECT_ID ) ShiningEffectPlay();
		if( id == ANIMATION_PARAMUP_EFFECT_ID ) ParamUpEffectPlay();
	}

	//----------------------------------------------------------------------------
	// privates.
	//----------------------------------------------------------------------------

	[NonSerialized]
	public const string GADGET_SCENE_NAME = "g_presents_use";	

	[NonSerialized]
	private const float SHOW_WAIT_TIME = 0.5f;
	private readonly int ANIMATION_SHINING_EFFECT_ID = 1;
	/// <summary>
	/// This field has no initializer, so it holds the int default 0, and an animation event with id
	/// 0 triggers the parameter-up effect.
	/// </summary>
	private readonly int ANIMATION_PARAMUP_EFFECT_ID;
	
	public GameObject	animationObject;	//! アニメーションオブジェクト
	public UISprite		itemSprite;		//! アイテム画像
	[HideInInspector]
	public bool			isEffectEnd = false;	//! エフェクト終了

	ItemMaster item;
	public GameObject shiningEffectPrefab;

	// 光るエフェクト再生
	void ShiningEffectPlay()
	{
		gParameter param = gParameter.GetInstance();
		if(! param ){ return;}

		// There is one slot per recover type. ipos counts the filled slots and bounds the spawn
		// loop, so other item types, or a null item, spawn nothing.
		Vector3[] toPos = new Vector3[ 2 ];
		int ipos = 0;
		if( item != null )
		{
			if( item.item_type == ( int )ItemType.FureaiRecover )
			{
				toPos[ ipos++ ] = param.fureaiParticle.gameObject.transform.position;
			}
			if( item.item_type == ( int )ItemType.ActionRecover )
			{
				toPos[ ipos++ ] = param.actionParticle.gameObject.transform.position;
			}
		}
		for( int cnt = 0; cnt < ipos; cnt++ )
		{
			// エフェクト生成
			GameObject obj = GameObject.Instantiate( shiningEffectPrefab ) as GameObject;
			if( obj )
			{
				obj.name = "shining_effect";
				obj.transform.parent = this.gameObject.transform;
				obj.transform.position = new Vector3( UnityEngine.Random.Range( 0, 0 ), UnityEngine.Random.Range( 0, 0 ), shiningEffectPrefab.transform.position.z );
				obj.transform.rotation = shiningEffectPrefab.transform.rotation;
				obj.transform.localScale = shiningEffectPrefab.transform.localScale;
				obj.layer = this.gameObject.layer;
				ObjectMover mover = obj.AddComponent<ObjectMover>();	// 動きを付ける
				if( mover )
				{
					// Each further effect starts 0.05 later: cnt 0 uses 0 and 0.2, and cnt 1 uses
					// 0.05 and 0.25. The last move argument and the 0.5 destroy time stay fixed.
					mover.SetActive( 0 + 0.05f * cnt );
					mover.SetMove( 0.2f + 0.05f * cnt, toPos[ cnt ], 0.2f );
					mover.SetDestroy( 0.5f  );
					mover.Play();
				}
			}
		}
	}

	// param上昇エフェクト再生
	void ParamUpEffectPlay()
	{
		gParameter param = gParameter.GetInstance();
		if( param )
		{
			param.FureaiUpNumActive();
			param.ActionUpNumActive();
			gParameter.ForceUpdate();
		}
		// This is set even when gParameter is missing, so isPlaying can still turn false once the
		// animation ends.
		isEffectEnd = true;
	}
}
