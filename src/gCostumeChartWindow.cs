/*
 * Shows a tabbed chart window where each tab shows a chart prefab chosen for the current heroine.
 * Static helpers find or create the single instance by scene name, and StartShow and StartHide
 * play the in and out animations. StartMain selects the first tab. OnChangeTab and StartMain both
 * go through ChangeActiveTab, which destroys the previous chart, marks the chosen tab and puts a
 * new chart under scrollObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable()]
public class gCostumeChartWindow : GadgetBase
{
	[NonSerialized()] public const string GADGET_SCENE_NAME = "g_costume_chart_window";
	public GameObject animationObject;

	public GameObject[] tabObject;

	public GameObject scrollObject;
	public UIDraggablePanel draggablePanel;

	/// <summary>
	/// Tab 0 to 3 picks one of these arrays, and the heroine's master id minus one picks the slot.
	/// </summary>
	public GameObject[] moveChartPrefab;
	public GameObject[] studyChartPrefab;
	public GameObject[] girlsChartPrefab;
	public GameObject[] limitedChartPrefab;


	public static void ShowGadget()
	{
		gCostumeChartWindow gadget = GetInstance();
		
		if(gadget == null) {
			GadgetManager.GetInstance().CreateGadget(
				GADGET_SCENE_NAME,
				delegate(GadgetBase g)
				{
					g.Show();
				});
		} else {
			gadget.Show();
		}
	}

	public static void ShowGadget(Action<gCostumeChartWindow> initcb)
	{
		gCostumeChartWindow gadget = GetInstance();
		
		if(gadget == null) {
			GadgetManager.GetInstance().CreateGadget(
				GADGET_SCENE_NAME,
				delegate(GadgetBase g)
				{
					initcb(g as gCostumeChartWindow);
					g.Show();
				});
		} else {
			initcb(gadget as gCostumeChartWindow);
			gadget.Show();
		}
	}
	
	public static void HideGadget(bool destroy)
	{
		gCostumeChartWindow gadget = GetInstance();
		
		if(gadget != null) {
			gadget.Hide(destroy);
		}
	}
	
	public static void HideGadget()
	{
		HideGadget(false);
	}
	
	public static gCostumeChartWindow GetInstance()
	{
		return GadgetManager.GetInstance().GetGadgetObject (GADGET_SCENE_NAME) as gCostumeChartWindow;
	}
	
	public static bool IsValidGadget {
		get {
			return GadgetManager.GetInstance ().IsValidGadget (GADGET_SCENE_NAME);
		}
	}
	
	public static bool IsShowStableGadget {
		get {
			gCostumeChartWindow gadget = GetInstance ();
			return (gadget != null && gadget.IsStable && gadget.IsShow);
		}
	}
	
	public override string GetGadgetName ()
	{
		return GADGET_SCENE_NAME;
	}
	
	protected override IEnumerator StartShow ()
	{
		Animation anim = animationObject.GetComponent<Animation> ();
		anim.PlayQueued ("cos_window_in", QueueMode.PlayNow);
		
		while (anim.isPlaying) {
			yield return null;
		}
	}
	
	protected override IEnumerator StartHide ()
	{
		Animation anim = animationObject.GetComponent<Animation> ();
		anim.PlayQueued ("cos_window_out", QueueMode.PlayNow);
		
		while (anim.isPlaying) {
			yield return null;
		}
	}
	
	public static void DestroyGadget()
	{
		GadgetManager.GetInstance().DestroyGadget(GADGET_SCENE_NAME);
	}
	

	public override void StartMain()
	{
		base.StartMain();

		if (tabObject.Length > 0 && tabObject[0])
			ChangeActiveTab (tabObject[0]);
	}

	/// <summary>
	/// Holds the only chart instance; each tab change destroys it before any new one is made.
	/// </summary>
	private GameObject mChartObj;
	private void ChangeActiveTab(GameObject obj)
	{
		if( mChartObj ) Destroy( mChartObj );
		mChartObj = null;

		var page = -1;
		// max is never below zero, so step is always 1 and the tabs are walked in order. The
		// chosen tab is disabled so it cannot be pressed again, and page takes its index. A tab
		// without a UIImageButton is skipped, so choosing one leaves page at -1.
		for (int i = 0, max = tabObject.Length, step = (max < i) ? -1 : 1; i != max; i += step) {
			var cont = tabObject[i].GetComponent<UIImageButton>();
			if(!cont) continue;

			if(tabObject[i] == obj)
			{
				cont.isEnabled = false;
				page = i;
				
			}
			else
			{
				cont.isEnabled = true;
			}
		}

		// The old chart is already destroyed here, so an unknown tab leaves the window empty.
		if (page < 0)
			return;

		HeroinData current_heroin = Player.GetInstance().current_heroin;
		var heroin_id = current_heroin.heroin_master_id - 1; // 0オリジン
		
		GameObject prefab = null;
		// For example, page 2 with heroin_master_id 3 picks girlsChartPrefab[2]. A short array or
		// an empty slot leaves no chart.
		if (page == 0 && heroin_id < moveChartPrefab.Length) {
            prefab = moveChartPrefab[heroin_id];
		}
        if (page == 1 && heroin_id < studyChartPrefab.Length) {
            prefab = studyChartPrefab[heroin_id];
        }
        if (page == 2 && heroin_id < girlsChartPrefab.Length) {
            prefab = girlsChartPrefab[heroin_id];
        }
        if (page == 3 && heroin_id < limitedChartPrefab.Length) {
            prefab = limitedChartPrefab[heroin_id];
        }
        if (!prefab)
            return;

		mChartObj = Instantiate (prefab) as GameObject;
		if( mChartObj && scrollObject )
		{
			mChartObj.name = string.Empty;
			
			mChartObj.transform.parent = scrollObject.transform;
			mChartObj.transform.localPosition = prefab.transform.localPosition;
			mChartObj.transform.localRotation = prefab.transform.localRotation;
			mChartObj.transform.localScale = prefab.transform.localScale;
			
			mChartObj.layer = scrollObject.layer;
		}

		if(draggablePanel) {
			// Resets the scroll position for the new chart.
			draggablePanel.ResetPosition();
		}
	}

	public void OnChangeTab(GameObject obj)
	{
		ChangeActiveTab (obj);
	}
	public void OnWindowClose()
	{
		// Hides the window and destroys it.
		Hide(true);
	}
}
