/*
 * Blocks input with a reference-counted guard. The static _enable_count is shared by all callers.
 * EnableHitGuard creates the gadget if needed, adds one to the count, and returns a SafeProc
 * registered on the caller's AppBehaviour that removes it again; DisableHitGuard runs that proc.
 * Refresh switches the child "full_hit_guard" on when the count is above zero and off at zero or
 * below. It runs on Awake and on every UpdateMain, so changes made while no instance exists still
 * take effect. A scene change holds one extra count from its start to its end.
 */
using System;
using UnityEngine;

[Serializable]
public class gFullHitGuard : GadgetBase
{

	[NonSerialized]
	public static string GADGET_SCENE_NAME = "g_full_hit_guard" ;

	[NonSerialized]
	private static int _enable_count = 0 ;

	/// <summary>
	/// This mirrors the child's active state and starts true, so a first Refresh with a count of 0
	/// turns the guard off.
	/// </summary>
	private bool _enabled = true;
	private int  _change_scene_count = 0 ;

	public static void CreateFullHitGuard()
	{
		if(!GadgetManager.GetInstance().IsValidGadget(GADGET_SCENE_NAME)) {

			// The count resets only when a new gadget is being created.
			_enable_count = 0 ;

			GadgetManager.GetInstance().CreateGadget(
				GADGET_SCENE_NAME,
				null
			) ;
		}
	}

	public static AppBehaviour.SafeProc EnableHitGuard(AppBehaviour ab)
	{
		CreateFullHitGuard() ;

		_enable_count ++ ;

		gFullHitGuard gg = GadgetManager.GetInstance().GetGadgetObject(GADGET_SCENE_NAME) as gFullHitGuard ;

		if ( gg != null ) gg.Refresh() ;

		return ab.AddSafeProc(
			delegate() {
				// An extra release drives the count below zero. For example, one enable and two
				// releases gives -1, which logs a warning and clamps back to 0.
				if( --_enable_count < 0 ) {
					Debug.LogWarning("!!Wrong DecFullHitGuardCount: " + _enable_count);

					_enable_count = 0 ;
				}
				
				gFullHitGuard g = GadgetManager.GetInstance().GetGadgetObject(GADGET_SCENE_NAME) as gFullHitGuard ;
				
				if ( g != null ) g.Refresh() ;
			}
		) ;
	}

	public static int GetEnabledCount() {
		return _enable_count ;
	}

	public static void DisableHitGuard(AppBehaviour.SafeProc hg)
	{
		if ( hg != null ) {
			hg.call() ;
		}
	}
	
	protected override void AwakeGadget()
	{
		Refresh();
	}
	
	public override void UpdateMain()
	{
		base.UpdateMain();
		Refresh() ;
	}

	/// <summary>
	/// It acts only on a transition, so repeated calls with an unchanged count do nothing to the
	/// child object.
	/// </summary>
	private void Refresh()
	{
		if( _enable_count > 0 && !_enabled ) {
			
			_enabled = true;
			UIUtil.SetChildActive(this.gameObject, "full_hit_guard", true);
		}
		
		if( _enable_count <= 0 && _enabled ) {
			
			_enabled = false;
			UIUtil.SetChildActive(this.gameObject, "full_hit_guard", false);
		}
	}

	public override void OnChangeSceneStart()
	{
		// This per-instance counter tracks the holds taken by scene changes, so OnChangeSceneEnd
		// releases only those, and an end with no matching start leaves _enable_count alone.
		_change_scene_count ++ ;

		_enable_count ++ ;

		Refresh() ;
	}
	
	public override void OnChangeSceneEnd()
	{
		if ( _change_scene_count > 0 ) {

			_change_scene_count -- ;

			_enable_count -- ;
			
			Refresh() ;
		}
	}
}
