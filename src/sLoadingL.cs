using System;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Loading scene between the title and the game. With the server it fetches the masters and the
/// player's data through game/init/ and stores them; in local master mode DataManager has loaded
/// them already. It fetches the bundles of the bundle index that changed since the last start (writing
/// out the sounds of sound bundles) and makes the asset bundle loader from the index. Then it starts
/// the tutorial if the player has not finished it, else goes to s_main.
/// </summary>
[Serializable]
public class sLoadingL : SceneBase
{
	public const string SCENE_NAME = "s_loading_l";

	public sLoadingL()
	{
	}

	public override void StartScene()
	{
		StartCoroutine(LoadProcess());
	}

	private IEnumerator LoadProcess()
	{
		if (!DataManager.IsLocalMaserMode)
		{
			ApiInitGame request = new ApiInitGame();
			yield return StartCoroutine(NisekoiNetworkUtil.StartReqest(request));
			if (!request.IsSuccesed)
			{
				// Without the masters the game cannot go on, so every error leads back to the title.
				gDialog2btn.OpenNetworkErrorDialog(request, null);
				yield return StartCoroutine(gDialog2btn.StartCloseWait());
				sTitle.ChangeScene();
				yield break;
			}
			StoreInitData(request.Response);
		}
		else
		{
			// Local master mode has no server: the bundles shipped with the app are used.
			AssetBundleLoader.SetBundleURLRoot(Application.streamingAssetsPath + "/bundles/");
		}

		// The character and icon bundles are loaded through the loader, which needs the bundle index.
		WWW wwwIndex = new WWW(AssetBundleLoader.MakeIndexURL());
		yield return wwwIndex;
		AssetBundleInfoRoot root = string.IsNullOrEmpty(wwwIndex.error) ? JsonUtil.BuildFromString<AssetBundleInfoRoot>(wwwIndex.text) : null;
		if (root != null)
		{
			// As LoadingTest does: each bundle that changed since the index kept from the last start is
			// fetched into the cache, the entries of a sound bundle are written where the sound driver
			// reads them, and the new index is kept for the next start.
			string indexPath = Application.persistentDataPath + "/localSoundIndex.idx";
			AssetBundleInfoRoot oldRoot = (File.Exists(indexPath)
				? JsonUtil.BuildFromString<AssetBundleInfoRoot>(File.ReadAllText(indexPath)) : null) ?? new AssetBundleInfoRoot();
			foreach (string key in new ArrayList(root.bundles.Keys))
			{
				if (!AssetBundleLoader.IsNeedDownload(key, oldRoot, root)) continue;
				AssetBundleInfo info = root.Get(key);
				string url = AssetBundleLoader.MakeBundleURL(key);
				Debug.Log("download " + url);
				WWW www = WWW.LoadFromCacheOrDownload(url, info.revision);
				yield return www;
				AssetBundle bundle = www.assetBundle;
				if (!bundle)
				{
					Debug.LogError("bundle not loaded: " + url + " " + www.error);
					continue;
				}
				if (info.IsSound())
				{
					foreach (string entry in new ArrayList(info.entries.Keys))
					{
						yield return StartCoroutine(AssetBundleLoader.SaveAudio(bundle, oldRoot.Get(key), info, entry, null));
					}
				}
				bundle.Unload(true);
			}
			File.WriteAllText(indexPath, JsonBaseModule.ToJson(root), new UTF8Encoding(false));
			AssetBundleLoader.Create(root);
			NisekoiSoundDriver.Instance.InstallDownloadContents();
		}
		else
		{
			Debug.LogError("bundle index not loaded: " + AssetBundleLoader.MakeIndexURL() + " " + wwwIndex.error);
		}

		// The store is connected once the masters are there (their product ids); purchases left from an
		// earlier start are finished before the store reports ready, so the shops find it ready.
		yield return NisekoiPurchase.Instance.WaitInit();

		UserData user = Player.GetInstance().user;
		if (user != null && user.finished_step < gTutorial.EventUpdate.FINAL_STEP)
		{
			gTutorial.TutorialInit(user.finished_step);
			// The tutorial shows itself on the home screen, which runs it.
			while (!gTutorial.isTutorial)
			{
				yield return null;
			}
		}
		SceneManager.GetInstance().ChangeScene("s_main", SceneManager.TransitionMode.Instant);
	}

	private static void StoreInitData(ApiInitGame.SvResponse response)
	{
		MasterData.SetMasters(response.HeroinMaster, null);
		MasterData.SetMasters(response.HeroinLevelMaster, null);
		MasterData.SetMasters(response.HeroinCostumeMaster, null);
		MasterData.SetMasters(response.HeroinItemConditionMaster, null);
		MasterData.SetMasters(response.HeroinVoiceMaster, null);
		MasterData.SetMasters(response.HeroinMoodMaster, null);
		MasterData.SetMasters(response.ItemMaster, null);
		MasterData.SetMasters(response.TicketMaster, null);
		MasterData.SetMasters(response.AlbumMaster, null);
		MasterData.SetMasters(response.TicketPackMaster, null);
		MasterData.SetMasters(response.ShopMaster, null);
		MasterData.SetMasters(response.LoginBonusMaster, null);

		PlayerData.SetData(response.PlayerData);
		PlayerData.SetDatas(response.HeroinData);
		PlayerData.SetDatas(response.TicketData);
		PlayerData.SetDatas(response.ItemData);
		PlayerData.SetDatas(response.HeroinCostumeData);
		PlayerData.SetDatas(response.HeroinVoiceData);

		UserData.MasterVersion = response.MasterVersion.ToString();
		UserData.ResourceVersion = response.ResourceVersion.ToString();
		UserData.ServerName = response.ServerName;
		AssetBundleLoader.SetBundleURLRoot(response.ResourcePath);
	}
}
