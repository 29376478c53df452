/*
 * Test scene that downloads an asset bundle index and then every bundle it lists, showing progress
 * on the UISlider named Progress Bar. Start finds the slider and starts LoadContents, which
 * retries the index until it downloads and parses, then pulls each bundle into Unity's cache by
 * revision and unloads it at once. It then saves the index as JSON under persistentDataPath and
 * hands it to AssetBundleLoader, which loads and shows one character prefab. Last, the sound
 * driver installs the downloaded content.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class LoadingTest : SceneBase
{
	public LoadingTest()
	{
	}

	public static string iOSVersion
	{
		get
		{
			// For a value such as "iPhone OS 6.1" this yields "6.1"; a string without that prefix
			// comes back unchanged.
			return SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
		}
	}

	public override void Start()
	{
		// Nothing else sets the bundle root in this code (the server's resource path would); in local
		// mode the bundles shipped with the app are read.
		if (BuildConstant.isLocalMode) AssetBundleLoader.SetBundleURLRoot(Application.streamingAssetsPath + "/bundles/");
		UISlider slider = ExtensionsModule.FindDescendant(this.gameObject, "Progress Bar").GetComponent<UISlider>();
		ExtensionsModule.StartCoroutine(this, () => this.LoadContents(slider));
	}

	internal void OnBundleLoaded(bool successed)
	{
		Debug.LogWarning("successed? " + successed);
	}

	private IEnumerator LoadContents(UISlider slider)
	{
		Debug.Log(new StringBuilder("Application.persistentDataPath ").Append(Application.persistentDataPath).ToString());
		Debug.Log(new StringBuilder("Application.temporaryCachePath ").Append(Application.temporaryCachePath).ToString());

		WWW wwwIndex = null;
		string bundleIndexStr = null;
		AssetBundleInfoRoot root = null;
		// Loops until a download with no error parses into a non-null root. A failed parse with no
		// error logs an empty error and tries again with a new request; there is no retry limit.
		while (true)
		{
			wwwIndex = new WWW(AssetBundleLoader.MakeIndexURL());
			while (!wwwIndex.isDone)
			{
				slider.sliderValue = wwwIndex.progress;
				yield return null;
			}
			if (string.IsNullOrEmpty(wwwIndex.error))
			{
				bundleIndexStr = wwwIndex.text;
				Debug.Log(new StringBuilder().Append(bundleIndexStr).ToString());
				root = JsonUtil.BuildFromString<AssetBundleInfoRoot>(bundleIndexStr);
				if (root != null)
				{
					slider.sliderValue = 1f;
					break;
				}
			}
			Debug.LogError(new StringBuilder().Append(wwwIndex.error).ToString());
		}

		// Keys are copied to an array so the loop can walk them by index across its yields.
		object[] keys = new object[root.bundles.Keys.Count];
		root.bundles.Keys.CopyTo(keys, 0);
		int index = 0;
		while (index < keys.Length)
		{
			string key = keys[index] as string;
			AssetBundleInfo info = root.Get(key);
			Debug.Log(new StringBuilder("begin ").Append(AssetBundleLoader.MakeBundleURL(key)).ToString());
			slider.sliderValue = 0f;
			yield return null;

			// LoadFromCacheOrDownload uses info.revision as the version, so a bundle already
			// cached at that revision is read from the cache instead of downloaded.
			wwwIndex = WWW.LoadFromCacheOrDownload(AssetBundleLoader.MakeBundleURL(key), info.revision);
			while (!wwwIndex.isDone)
			{
				Debug.LogWarning(new StringBuilder("w ").Append(wwwIndex.progress).ToString());
				slider.sliderValue = wwwIndex.progress;
				yield return null;
			}
			Debug.Log(new StringBuilder("run error check error => ").Append(wwwIndex.error).ToString());
			if (!string.IsNullOrEmpty(wwwIndex.error))
			{
				Debug.LogError(new StringBuilder("aaaaaaaa ").Append(wwwIndex.error).ToString());
				// continue skips index++, so a failing bundle is requested again on the next pass.
				continue;
			}

			slider.sliderValue = 1f;
			AssetBundle bundle = wwwIndex.assetBundle;
			if (bundle)
			{
				// Unloading with true frees the bundle and every object loaded from it; this pass
				// only fills the cache.
				bundle.Unload(true);
			}
			yield return null;

			slider.sliderValue = 1f;
			yield return null;

			wwwIndex.Dispose();
			Debug.Log(new StringBuilder("fin ").Append(AssetBundleLoader.MakeBundleURL(key)).ToString());
			index++;
		}

		// UTF8Encoding(false) writes the file without a byte order mark.
		File.WriteAllText(new StringBuilder().Append(Application.persistentDataPath).Append("/localSoundTestIndex.idx").ToString(), JsonBaseModule.ToJson(root), new UTF8Encoding(false));
		Debug.LogWarning("hogehoge~~~~~~");
		AssetBundleLoader.Create(root);
		// OnBundleLoaded only logs the success flag; the code after this yield runs the same way
		// whatever that flag was.
		yield return AssetBundleLoader.Instance.LoadBundle("chr01_003", this.OnBundleLoaded);

		GameObject prefab = AssetBundleLoader.Instance.Load<GameObject>("chr01_003", "chr01_003");
		GameObject instance = (GameObject)UnityEngine.Object.Instantiate(prefab);
		instance.transform.parent = this.transform;
		// The prefab's local position and scale are copied after parenting, so the instance sits
		// under this object with the prefab's own offsets.
		instance.transform.localPosition = prefab.transform.localPosition;
		instance.transform.localScale = prefab.transform.localScale;
		ExtensionsModule.FindDescendant(this.gameObject, "loading_l").gameObject.SetActive(false);
		foreach (UISprite sprite in instance.GetComponentsInChildren<UISprite>())
		{
			Shader shader = sprite.material.shader;
			// Each sprite's material gets the shader of the same name found by Shader.Find,
			// replacing the one that came with the bundle.
			sprite.material.shader = Shader.Find(shader.name);
		}
		AssetBundleLoader.Instance.UnloadBundle("chr01_003");
		NisekoiSoundDriver.Instance.InstallDownloadContents();
	}
}
