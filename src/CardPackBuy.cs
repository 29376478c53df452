using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One step of the pack-opening animation. Skipping it marks the step skipped, so the scene jumps to
/// the last step.
/// </summary>
[Serializable]
public class CardPackBuy : MonoBehaviour
{
	public bool isSkiped;

	public Action onSkipOpen;
	public Action onSkipClose;

	private bool mPlaying = true;

	public bool isPlaying
	{
		get { return mPlaying; }
	}

	private IEnumerator Start()
	{
		if (!isSkiped && onSkipOpen != null)
		{
			onSkipOpen();
		}
		Animation anim = GetComponent<Animation>();
		anim.Play();
		while (mPlaying && anim.isPlaying)
		{
			yield return null;
		}
		Finish();
	}

	public void Skip()
	{
		isSkiped = true;
		GetComponent<Animation>().Stop();
		Finish();
	}

	private void Finish()
	{
		if (!mPlaying)
		{
			return;
		}
		mPlaying = false;
		if (onSkipClose != null)
		{
			onSkipClose();
		}
	}
}
