/*
 * Loads the s_title scene once the child Animation stops playing starting_sequence. A click or
 * ended touch loads it sooner, but only after OnFinishFadeIn has run.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class sGarvetraLogo : MonoBehaviour
{
	public void Start()
	{
		Animation logo_animation = GetComponentInChildren<Animation>();
		StartCoroutine(WaitAndLoadTitle(logo_animation));
	}

	private IEnumerator WaitAndLoadTitle(Animation logo_animation)
	{
		while (true)
		{
			// Checks once per frame; the first check comes a frame after Start.
			yield return null;
			bool touched = (Input.GetMouseButtonUp(0) || (0 < Input.touchCount && Input.GetTouch(0).phase == TouchPhase.Ended)) && finishedFadeIn;
			if (touched || !logo_animation.IsPlaying("starting_sequence"))
			{
				Application.LoadLevel("s_title");
				break;
			}
		}
	}

	public void OnFinishFadeIn(float sec)
	{
		finishedFadeIn = true;
	}
	
	private bool finishedFadeIn;
}
