/*
 * Shows a loading indicator as a gadget. Showing and hiding only switch the assigned loadingObject
 * on or off, then yield one frame. The static helpers find the instance through GadgetManager,
 * creating it when absent and running an optional init callback before Show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * ロード中ガジェットクラス
 */
[Serializable]
public class gLoadings : GadgetBase
{
	
	[NonSerialized]
	public const string GADGET_SCENE_NAME = "g_loading_s";
	public GameObject loadingObject; 
	
	public gLoadings()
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
	
	public static void ShowGadget(Action<gLoadings> initcb)
	{
		var gg = GetInstance();
		
		if (gg == null ) {
			
			GadgetManager.GetInstance().CreateGadget(
				GADGET_SCENE_NAME,
				
				delegate(GadgetBase gadget) {
					
					initcb(gadget as gLoadings) ;
					gadget.Show();
				}
			) ;
			
		} else {
			
			initcb(gg as gLoadings) ;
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
	
	/// <summary>
	/// This returns null when no gadget with this name exists or when the stored object is of
	/// another type.
	/// </summary>
	public static gLoadings GetInstance()
	{
		return GadgetManager.GetInstance().GetGadgetObject( GADGET_SCENE_NAME) as gLoadings;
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

	protected override IEnumerator StartShow ()
	{
		loadingObject.SetActive(true);
		yield return null;
	}
	
	protected override IEnumerator StartHide ()
	{
		loadingObject.SetActive(false);
		yield return null;
	}
	
	/// <summary>
	/// Unlike IsShowStableGadget, this ignores IsStable, so it is true as soon as the instance
	/// reports it is showing.
	/// </summary>
	public static bool IsShowGadget()
	{
		var gg = GetInstance();

		return gg != null && gg.IsShow;
	}
}
