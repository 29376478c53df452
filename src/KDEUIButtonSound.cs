using System;
using UnityEngine;

/// <summary>
/// Plays the decide sound when its button is clicked; switched off where a button must stay silent.
/// </summary>
[Serializable]
public class KDEUIButtonSound : MonoBehaviour
{
	public int soundID = (int)SoundPlayer.SoundID.SE_DECIDE;

	private void OnClick()
	{
		if (enabled)
		{
			SoundPlayer.PlaySE(soundID);
		}
	}
}
