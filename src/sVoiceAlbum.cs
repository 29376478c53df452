/*
 * Runs the voice album scene as one coroutine that alternates between the album list gadget and
 * the voice album gadget for the player's current heroin. It stops when the list closes without a
 * choice or the scene ends. The _end flag is shared with StartEndProcess, which sets it, closes
 * both gadgets and waits until neither is valid.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang.Runtime;
[Serializable]
public class sVoiceAlbum : SceneBase
{
	
	private bool _end;
	public sVoiceAlbum()
	{
		
	}

	public override IEnumerator StartEndProcess()
	{
		_end = true;
		gAlbumList.Close();
		gVoiceAlbum.HideGadget(true);
		while (gAlbumList.IsValidGadget || gVoiceAlbum.IsValidGadget)
		{
			yield return null;
		}
	}

	public override void PreStartScene()
	{
		VoiceAlbumState albumState = new VoiceAlbumState();
		_end = false;
		albumState.SelectedHeroin = Player.GetInstance().current_heroin;
		CompilerGenerated.CoroutineMethod pr_StateFunction = new CompilerGenerated.CoroutineMethod(delegate()
		{
			return RunAlbumLoop(albumState);
		});
		StartCoroutine(pr_StateFunction.Invoke());
	}

	internal IEnumerator RunAlbumLoop(VoiceAlbumState albumState)
	{
		AlbumSelection selection = new AlbumSelection();
		while (!_end)
		{
			// Reset each round, so a list that closes without the callback firing reads as 0,
			// meaning no selection.
			selection.SelectedAlbumId = 0;
			CompilerGenerated.AlbumSelectedHandler selected_handler = new CompilerGenerated.AlbumSelectedHandler(delegate(object album_id)
			{
				selection.SelectedAlbumId = RuntimeServices.UnboxInt32(album_id);
				gAlbumList.HideGadget(true);
			});
			gAlbumList.Open(albumState.SelectedHeroin.heroin_master_id, CompilerGenerated.IntCallbackAdapter.Adapt(selected_handler));
			// The first IsValidGadget check happens one frame after Open.
			yield return null;
			while ((bool)gAlbumList.IsValidGadget)
			{
				yield return null;
				continue;
			}
			// Leaves the loop if the scene is ending or no album was picked; otherwise the chosen
			// album opens, and the list reopens once it closes.
			if (_end || selection.SelectedAlbumId == 0)
			{
				break;
			}
			gVoiceAlbum.Open(albumState.SelectedHeroin.heroin_master_id, selection.SelectedAlbumId);
			yield return null;
			while ((bool)gVoiceAlbum.IsValidGadget)
			{
				yield return null;
				continue;
			}
		}
		// When StartEndProcess set _end, the scene is already leaving, so only a loop that ended
		// on its own goes back to s_main.
		if (_end == false)
		{
			_end = true;
			SceneManager.GetInstance().ChangeScene("s_main", SceneManager.TransitionMode.Instant);
		}
	}

	[Serializable]
	internal class VoiceAlbumState
	{
		internal HeroinData SelectedHeroin;
	}

	[Serializable]
	internal class AlbumSelection
	{
		internal int SelectedAlbumId;
	}
}
