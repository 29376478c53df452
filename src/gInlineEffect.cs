/*
 * Plays one short inline effect animation, chosen by EffectType, inside a gadget. StartEffect sets
 * the type and wait time through ShowGadget's init callback, then yields until the gadget is no
 * longer valid. StartShow finds the child named for the type and hands off to the PlayAnime
 * coroutine. PlayAnime plays the clip containing "_in", then either a clip containing "_out" or a
 * timed wait, then deactivates the child and calls Hide(true). Stop and ForceHide set a flag that
 * PlayAnime checks every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class gInlineEffect : GadgetBase
{

	[NonSerialized]
	public const string GADGET_SCENE_NAME = "g_inline_effect" ;
	
	/// <summary>
	/// The array is indexed by (int)EffectType, so it must stay in the enum's order; LEVELUP is 7,
	/// which maps to "levelup".
	/// </summary>
	[NonSerialized]
	private static readonly string[] EFFECT_OBJ_NAMES = { "fureai_recover",
														  "koudou_recover",
														  "new_voice" ,
														  "oko_state" ,
														  "normal_state" ,
														  "gokigen_state" ,
														  "dere_state" ,
														  "levelup" ,
														  "combo" ,
														  "mega_combo" ,
														  "ultra_combo" ,
														  "success" ,
														  "great_success" ,
														  "get",
														  "rare"};

	[Serializable]
	public enum EffectType {
		FUREAI_RECOVER,
		KOUDOU_RECOVER,
		NEW_VOICE,
		OKO_STATE,
		NORMAL_STATE,
		GOKIGEN_STATE,
		DERE_STATE,
		LEVELUP,
		COMBO,
		MEGA_COMBO,
		ULTRA_COMBO,
		SUCCESS,
		GREAT_SUCCESS,
		GET,
		RARE
	};
	
	private EffectType _effect_type ;
	/// <summary>
	/// This is the delay after the intro clip, used only when the effect has no "_out" clip; it
	/// defaults to 0.5 s.
	/// </summary>
	private float      _wait_time;
	private bool       _stop;

	public gInlineEffect()
	{
		_wait_time = 0.5f ;
	}
	
	public static void ShowGadget()
	{
		var gg = GetInstance();
		
		if (gg == null ) {

			GadgetManager.GetInstance().CreateGadget(
				GADGET_SCENE_NAME,

				delegate(GadgetBase gadget) {

					gadget.Show();
				}
			) ;
			
		} else {

			gg.Show() ;
		}
	}

	public static void ShowGadget(Action<gInlineEffect> initcb)
	{
		var gg = GetInstance();
		
		if (gg == null ) {

			GadgetManager.GetInstance().CreateGadget(
				GADGET_SCENE_NAME,
			
				delegate(GadgetBase gadget) {

					initcb(gadget as gInlineEffect) ;
					gadget.Show() ;
				}
			) ;
			
		} else {

			initcb(gg as gInlineEffect) ;
			gg.Show() ;
		}
	}
	
	public static void HideGadget(bool destroy)
	{
		var gg = GetInstance() ;
		
		if ( gg != null ) {
			
			gg.Hide(destroy) ;
		}
	}
	
	public static void HideGadget()
	{
		HideGadget(false) ;
	}
	
	public static gInlineEffect GetInstance()
	{
		return GadgetManager.GetInstance().GetGadgetObject( GADGET_SCENE_NAME) as gInlineEffect;
	}
	
	public static bool IsValidGadget
	{
		get{
			return GadgetManager.GetInstance().IsValidGadget(GADGET_SCENE_NAME);
		}
	}

	public static bool IsShowStableGadget
	{
		get{
			var gg = GetInstance() ;
			
			return gg != null && gg.IsStable && gg.IsShow ;
		}
	}
	
	public override string GetGadgetName()
	{
		return GADGET_SCENE_NAME ;
	}

	public static void CreateGadget()
	{
		// It creates the gadget, sets IsCacheMode on it in the creation callback, and destroys it
		// by name right away.
		GadgetManager.GetInstance().CreateGadget(
			GADGET_SCENE_NAME,
			
			delegate(GadgetBase gadget) {
				
				gadget.IsCacheMode = true ;
				
				GadgetManager.GetInstance().DestroyGadget(GADGET_SCENE_NAME);
			}
		) ;
	}

	public static IEnumerator StartEffect(EffectType etype)
	{
		return StartEffect(etype, 0.5f) ;
	}

	public static IEnumerator StartEffect(EffectType etype, float wt)
	{
		gInlineEffect gg = null;

		// The callback assigns the type and wait time before Show, so StartShow reads the values
		// for this call.
		ShowGadget(
			delegate(gInlineEffect gi) {

				gi._effect_type = etype;
				gi._wait_time   = wt;

				gg = gi;
			}
		) ;

		while( IsValidGadget ) {

			yield return null;
		}
	}

	public static void ForceHide()
	{
		gInlineEffect gg = GetInstance();
		
		if ( gg ) gg.Stop();
	}

	private string GetInAnimationName(Animation anime)
	{
		foreach( AnimationState a in anime ) {
			// This returns the first clip, in the Animation's enumeration order, whose name
			// contains "_in", or null when none does.
			if(a.name.IndexOf("_in") >= 0 ) {
				return a.name ;
			}
		}

		return null ;
	}

	private string GetOutAnimationName(Animation anime)
	{
		foreach( AnimationState a in anime ) {
			if(a.name.IndexOf("_out") >= 0 ) {
				return a.name ;
			}
		}
		
		return null ;
	}

	public override void InitGadgetDummyScene()
	{
		// This override leaves out whatever the base class does here.
		return ;
	}

	protected override IEnumerator StartShow()
	{
		this.IsCacheMode = true ;
		// The stop flag is cleared on each show, so a Stop left over from an earlier play does not
		// cut this one short.
		_stop = false;
		
		float    wait_time = _wait_time ;
		string   obj_name  = EFFECT_OBJ_NAMES[(int) _effect_type] ;
		Transform obj_t    = this.gameObject.transform.Find(obj_name) ;
		var       effect   = obj_t.gameObject ;
		var       anime    = effect.GetComponent<Animation>();
		
		// PlayAnime runs as its own coroutine, so StartShow returns after one frame while the
		// effect keeps playing.
		StartCoroutine(PlayAnime(effect, anime, wait_time));
		
		yield return null;
	}

	private IEnumerator PlayAnime(GameObject effect, Animation anime, float wait_time)
	{
		effect.SetActive(true);
		
		anime.PlayQueued(this.GetInAnimationName(anime), QueueMode.PlayNow);
		
		while( anime.isPlaying ) {

			// Stop halts the current clip and zeroes the wait, so the no-"_out" path ends at once;
			// an "_out" clip, if present, still plays.
			if( _stop ) {
				anime.Stop();
				wait_time = 0.0f ;
			}
			
			yield return null;
		}
		
		string outanime_name = this.GetOutAnimationName(anime) ;
		if( outanime_name != null )
		{
			Debug.Log("Hide Effect.");
			anime.Play(outanime_name) ;
			
			while( anime.isPlaying ) yield return null;
		}
		else
		{
			if( wait_time > 0 ) yield return new WaitForSeconds(wait_time) ;
		}
		
		effect.SetActive(false);
		// Hiding with true ends the wait loop in StartEffect once the manager no longer reports
		// the gadget as valid.
		this.Hide(true);
	}

	public void Stop()
	{
		_stop = true;
	}
}
