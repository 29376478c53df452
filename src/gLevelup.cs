/*
 * Plays a one-shot level-up effect. PlayGadget creates the gadget, and UpdateMain polls _animation
 * every frame. The first time the animation stops, it sets _animation_end and starts
 * WaitAndDestroy, which waits SHOW_WAIT_TIME seconds and then destroys the gadget by name.
 * IsPlayingGadget stays true while the instance exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class gLevelup : GadgetBase
{
	[NonSerialized]
	public const string GADGET_SCENE_NAME = "g_levelup";
	
	[NonSerialized]
	public const float SHOW_WAIT_TIME = 0.5f;
	
	public Boolean _animation_end;
	public Animation _animation;

	public gLevelup()
	{

	}
	
	public static void PlayGadget()
	{
		GadgetManager.GetInstance().CreateGadget(GADGET_SCENE_NAME);
	}

	public static bool IsPlayingGadget()
	{
		var gg = GadgetManager.GetInstance().GetGadgetObject(GADGET_SCENE_NAME) as gLevelup;
		return gg != null ;
	}

	public override void UpdateMain()
	{
		// The flag stops later frames from starting a second destroy coroutine while the first one
		// is waiting.
		if(!_animation.isPlaying && !_animation_end) {
			
			_animation_end = true;
			
			StartCoroutine(WaitAndDestroy());
		}
	}

	private IEnumerator WaitAndDestroy()
	{
		yield return new WaitForSeconds(SHOW_WAIT_TIME);
		
		GadgetManager.GetInstance().DestroyGadget(GADGET_SCENE_NAME);

		Debug.Log("end levelup effect.");
	}
}
