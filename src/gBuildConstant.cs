/*
 * Shows a gadget whose only job is to print a build label, using the same create-or-reuse pattern
 * through GadgetManager as the other gadgets, with static show, hide and lookup helpers keyed by
 * g_build_constant.
 */
using UnityEngine;

[System.Serializable]
public class gBuildConstant : GadgetBase
{
	[System.NonSerialized] public const string GADGET_SCENE_NAME = "g_build_constant";
	
	public UILabel _label;


	public static void ShowGadget()
	{
		var gadget = gBuildConstant.GetInstance();
		if(gadget == null)
			GadgetManager.GetInstance().CreateGadget(GADGET_SCENE_NAME, delegate(GadgetBase created){ created.Show(); });
		else
			gadget.Show();
	}
	
	/// <summary>
	/// Creation is asynchronous when no instance exists, so initcb may run later from the manager's
	/// callback; in both branches it runs before Show.
	/// </summary>
	public static void ShowGadget(System.Action<gBuildConstant> initcb)
	{
		var gadget = gBuildConstant.GetInstance();
		if(gadget == null){
			GadgetManager.GetInstance().CreateGadget(GADGET_SCENE_NAME,
			delegate(GadgetBase created){
				initcb( created as gBuildConstant );
				created.Show();
			});
		}else{
			initcb( gadget as gBuildConstant );
			gadget.Show();
		}
	}
	
	public static void HideGadget(bool destroy)
	{
		var gadget = gBuildConstant.GetInstance();
		if(gadget != null) gadget.Hide(destroy);
	}
	public static void HideGadget()
	{
		HideGadget(false);
	}
	
	public static gBuildConstant GetInstance()
	{
		return GadgetManager.GetInstance().GetGadgetObject(GADGET_SCENE_NAME) as gBuildConstant;
	}
	
	public static bool IsValidGadget{
		get{
			return GadgetManager.GetInstance().IsValidGadget(GADGET_SCENE_NAME);
		}
	}

	public static bool IsShowStableGadget{
		get{
			var gadget = gBuildConstant.GetInstance();
			return  (gadget != null) && gadget.IsStable && gadget.IsShow;
		}
	}

	public override string GetGadgetName(){
		return GADGET_SCENE_NAME;
	}

	/// <summary>
	/// Builds the label once when the gadget wakes, from fixed text plus Revision.code; when _label
	/// is unset nothing is written.
	/// </summary>
	protected override void AwakeGadget(){
		if( _label != null )
			_label.text = "aaaaa" + " " + "1.0.1" + "("+ "14-01-19 18:24" + ") - ("+Revision.code+")";
	}
}
