using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The mix animation: two cards go in, the result card comes out. It can be skipped while it plays.
/// </summary>
[Serializable]
public class CardMix : MonoBehaviour
{
	public Card cardA;
	public Card cardB;
	public Card cardResult;

	public Action onSkipOpen;
	public Action onSkipClose;

	private bool mPlaying = true;

	public bool isPlaying
	{
		get { return mPlaying; }
	}

	private IEnumerator Start()
	{
		if (onSkipOpen != null)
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
