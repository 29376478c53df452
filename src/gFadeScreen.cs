/*
 * Fades a full-screen panel in and out as a gadget. StartShow raises the alpha of the UIPanel on
 * the child "fade_screen" from 0 to 1 over FADE_TIME seconds, and StartHide lowers it from 1 to 0.
 * Progress is measured with DateTime.Now wall-clock time rather than Unity's frame time. The
 * static Show, Hide and lookup helpers follow the same create-or-reuse pattern through
 * GadgetManager as the other gadgets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class gFadeScreen : GadgetBase
{

	[NonSerialized]
	public const string GADGET_SCENE_NAME = "g_fade_screen";
	
	[NonSerialized]
	private const string FADE_OBJECT_NAME = "fade_screen";

	/// <summary>
	/// This is the fade duration in seconds; it also divides the elapsed time to give progress.
	/// </summary>
	[NonSerialized]
	private const double FADE_TIME = 1.0;
	
	public gFadeScreen()
	{
		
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

	public static void ShowGadget(Action<gFadeScreen> initcb)
	{
		var gg = GetInstance();
		
		if (gg == null ) {

			GadgetManager.GetInstance().CreateGadget(
				GADGET_SCENE_NAME,
			
				delegate(GadgetBase gadget) {

					initcb(gadget as gFadeScreen) ;
					gadget.Show();
				}
			) ;
			
		} else {

			initcb(gg as gFadeScreen) ;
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
	
	public static gFadeScreen GetInstance()
	{
		return GadgetManager.GetInstance().GetGadgetObject( GADGET_SCENE_NAME) as gFadeScreen;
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

	protected override IEnumerator StartShow()
	{
		Transform fade_t = this.gameObject.transform.Find(FADE_OBJECT_NAME) ;
		GameObject fade  = fade_t.gameObject ;

		// The starting alpha is set and the object activated before the first yield, so the screen
		// never shows a stale alpha.
		UIPanel fade_panel = fade.GetComponent<UIPanel>() ;
		fade_panel.alpha   = 0.0f ;
		fade.SetActive(true) ;

		DateTime now_date   = DateTime.Now ;
		// The start time is taken before the first yield, so the frame spent yielding counts
		// toward the fade.
		DateTime begin_date = now_date ;
		double   v          = 0.0 ;

		Debug.Log("gFadeScreen:StartShow");
		yield return null ;
		
		while( v < FADE_TIME ) {
			
			TimeSpan span = DateTime.Now - begin_date ;

			// Ticks are 100 ns units, 10,000,000 per second. For example, 0.5 s elapsed is
			// 5,000,000 ticks, which gives 0.5 s, then 0.5 after dividing by FADE_TIME 1.0, so
			// alpha is 0.5. Min clamps overshoot to 1 and ends the loop.
			v  = span.Ticks ;
			v /= 10000000 ;
			v /= FADE_TIME ;
			v  = System.Math.Min(v, 1.0) ;

			fade_panel.alpha = (float) v ;
			
			yield return null ;
		}
	
		// The final assignment leaves alpha at exactly 1, whatever the last frame computed.
		fade_panel.alpha = 1.0f ;
	}

	protected override IEnumerator StartHide()
	{
		Transform fade_t = this.gameObject.transform.Find(FADE_OBJECT_NAME) ;
		GameObject fade  = fade_t.gameObject ;
		
		UIPanel fade_panel = fade.GetComponent<UIPanel>() ;
		fade_panel.alpha   = 1.0f ;
		fade.SetActive(true) ;
		
		DateTime now_date   = DateTime.Now ;
		DateTime begin_date = now_date ;
		double   v          = 0.0 ;
		
		yield return null ;
		
		while( v < FADE_TIME ) {
			
			TimeSpan span = DateTime.Now - begin_date ;
			
			v  = span.Ticks ;
			v /= 10000000 ;
			v /= FADE_TIME ;
			v  = System.Math.Min(v, 1.0) ;
			
			// This mirrors StartShow's progress, so the same 0.5 progress gives alpha 0.5 going
			// down.
			fade_panel.alpha = 1.0f - (float) v ;
			
			yield return null ;
		}
		
		fade_panel.alpha = 0.0f ;
	}
}
