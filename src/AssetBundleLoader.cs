/*
 * Keeps one persistent loader object that downloads asset bundles through Unity's cache, stores
 * each loaded bundle by name, and hands out assets from them. SetBundleURLRoot must run before any
 * URL is built, and Create must run before Instance is used, because Instance stays null until
 * then. LoadBundle takes each bundle's revision from the AssetBundleInfoRoot given to Create, and
 * Load, UnloadBundle and DestroyBundle act only on names already in the table. The static sound
 * helpers work apart from the instance: IsNeedDownload decides whether a bundle or any of its
 * sound files is out of date, and SaveAudio writes one text asset out as a file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;
using System.Text;
using System.IO;

[Serializable]
public class AssetBundleLoader : MonoBehaviour
{
	[NonSerialized]
	static AssetBundleLoader instance;
	[NonSerialized]
	static string urlRoot;
	
	AssetBundleInfoRoot infoRoot;

	/// <summary>
	/// Bundles loaded by LoadBundle, keyed by the name passed to it; DestroyBundle removes entries,
	/// UnloadBundle leaves them in place.
	/// </summary>
	Dictionary<string,AssetBundle> assetBundleTable;
	
	public static AssetBundleLoader Instance
	{
		get { return instance; }
	}
	
	public static void Create(AssetBundleInfoRoot ifr)
	{
		// Once an instance exists, later calls do nothing, so the AssetBundleInfoRoot from the
		// first call stays in use.
		if( instance == null )
		{
			Debug.Log("find __" + typeof(AssetBundleLoader) + "__");
			GameObject holder = GameObject.Find("__" + typeof(AssetBundleLoader) + "__");
			if (!(holder == null)) throw new Boo.Lang.Runtime.AssertionFailedException("holder == null");
			
			if( holder == null )
			{
				holder = new GameObject();
				holder.name = "__" + typeof(AssetBundleLoader) + "__";
			}
			
			holder.hideFlags = HideFlags.None;
			
			instance = holder.GetComponent<AssetBundleLoader>();
			if (!(instance == null)) throw new Boo.Lang.Runtime.AssertionFailedException("instance == null");
			if( instance == null ) instance = holder.AddComponent<AssetBundleLoader>();
			
			instance.Init( ifr );
			// Keeps the holder and its component alive across scene loads, so the table of loaded
			// bundles survives them.
			DontDestroyOnLoad( holder );
		}
	}

	void Init( AssetBundleInfoRoot ifr )
	{
		infoRoot = ifr;
		assetBundleTable = new Dictionary<string, AssetBundle>();
	}

	
	public static string MakeBundleURL(string name)
	{
		// No separator is inserted, so urlRoot must end with one: root "root/" and name "chara"
		// give "root/chara.unity3d".
		return new StringBuilder().Append(urlRoot).Append(name).Append(".unity3d").ToString();
	}

	public static string MakeIndexURL(){
		return new StringBuilder().Append(urlRoot).Append("AndroidIndex.txt").ToString();
	}
	
	public YieldInstruction LoadBundle( string name, Action<bool> cb )
	{
		return StartCoroutine(LoadBundleCoroutine(name, cb));
	}

	IEnumerator LoadBundleCoroutine( string name, Action<bool> cb )
	{
		AssetBundleInfo abi = infoRoot.Get(name);

		// The bundle's revision serves as the cache version, so a URL already cached with that
		// revision loads from disk and a different revision downloads again.
		WWW www = WWW.LoadFromCacheOrDownload(MakeBundleURL(name), abi.revision);

		while(www.isDone == false ) yield return null;
		
		bool isError = !String.IsNullOrEmpty(www.error);
		if (isError) {
			Debug.LogError(new StringBuilder().Append(www.error).ToString());
		}else{ 
			// Loading the same name again replaces the stored bundle without unloading the one
			// already there.
			assetBundleTable[name] = www.assetBundle;
		}
		cb(!isError);
	}

	public void UnloadBundle( string bundleName )
	{
		AssetBundle ab = null;
		if( ! assetBundleTable.TryGetValue( bundleName, out ab ) )	return;
		// Unload(false) frees the bundle's own data but keeps assets already taken from it, and
		// the name stays in the table.
		ab.Unload (false);
	}

	public void DestroyBundle( string bundleName )
	{
		AssetBundle ab = null;
		if( ! assetBundleTable.TryGetValue( bundleName, out ab ) )	return;
		// Unload(true) also destroys every asset loaded from the bundle, so objects obtained
		// through Load stop being usable.
		ab.Unload (true);
		assetBundleTable.Remove (bundleName);
	}

	/// <summary>
	/// An asset of a bundle already loaded by LoadBundle; null if the bundle is not loaded or lacks it.
	/// </summary>
	public T Load<T>( string bundleName, string assetName ) where T : UnityEngine.Object
	{
		AssetBundle ab = null;
		if( ! assetBundleTable.TryGetValue( bundleName, out ab ) || ab == null )	return null;
		// The as-cast gives null when the asset exists but is not a T.
		return ab.Load( assetName, typeof(T) ) as T;
	}


	private static string PrepareDownloadDirectory (AssetBundleInfo bundleInfo)
	{
		string path = new StringBuilder().Append (Application.persistentDataPath).ToString ();
		string str = Application.persistentDataPath;
		// Takes the second-to-last path segment as the package name: "/storage/x/pkg/files" splits
		// to "", "storage", "x", "pkg", "files", so "pkg" gives "/data/data/pkg/files".
		string packageName = str.Split (new char[]{ '/' }) [checked(((Array)str.Split ( new char[]{ '/' } )).Length - 2)];
		path = "/data/data/" + packageName + "/files";

		if (!Directory.Exists (path)){
			Directory.CreateDirectory (path);
		}
		if (!Directory.Exists (path + "/sound"))
			Directory.CreateDirectory (path + "/sound");
		if(!Directory.Exists(path + "/sound/install"))
			Directory.CreateDirectory(path + "/sound/install");
		if(!Directory.Exists(path + "/sound/plist"))
			Directory.CreateDirectory(path + "/sound/plist");
		// Returns the sound folder; the install and plist subfolders used below are made here.
		path += "/sound";
		return path;
	}
	
	public static IEnumerator SaveAudio( AssetBundle assetBundle, AssetBundleInfo oldBundleInfo, AssetBundleInfo bundleInfo, string fileKey , Action<bool> succesedCallback){

		string path = PrepareDownloadDirectory (bundleInfo);


		// Extension by key prefix, later checks winning: "sddata" and "wvdata" give "_1.csv",
		// "sdinstall" moves to install with "_1.txt", "Sound_out" moves to plist with "_1.plist",
		// anything else stays ".ogg".
		string ext = ".ogg";
		if (fileKey.StartsWith ("sddata"))
			ext = "_1.csv";

		if (fileKey.StartsWith ("wvdata"))
			ext = "_1.csv";
		if (fileKey.StartsWith ("sdinstall")) {
			path += "/install";
			ext ="_1.txt";
		}

		if (fileKey.StartsWith ("Sound_out")) {
			path += "/plist";
			ext = "_1.plist";
		}
			
		//data copy
		string filePath = new StringBuilder().Append (path).Append ("/").Append (fileKey).Append (ext).ToString ();
		// Copies when the new info's entry for this key is higher than the old one, or when the
		// file is missing; otherwise reports success without touching disk.
		if (oldBundleInfo.Get (fileKey) < bundleInfo.Get (fileKey) || !File.Exists (filePath)) {
			
			AssetBundleRequest req = assetBundle.LoadAsync (fileKey, typeof(TextAsset));
			yield return req;
			if (req.asset != null) {	
				
				Debug.LogWarning("exists?" + File.Exists(filePath) + " " + fileKey);
				Debug.LogWarning("old? " + (oldBundleInfo.Get (fileKey) < bundleInfo.Get (fileKey)));
				File.WriteAllBytes(filePath,  (req.asset as TextAsset).bytes);
				
				
				// Reports whether the file exists after writing, not simply that the asset was
				// found.
				if (succesedCallback != null)
					succesedCallback(File.Exists(filePath));
				
			}else{
				Debug.LogError("req.asset == null " + fileKey);
				if (succesedCallback != null)
					succesedCallback(false);
				
			}
			
		} else {
			if (succesedCallback != null)
				succesedCallback(true);
		}
		yield break;
	}

	public static bool IsNeedDownload(string key, AssetBundleInfoRoot oldAssetBundkeInfoRoot, AssetBundleInfoRoot assetBundleInfoRoot ){
		AssetBundleInfo assetBundleInfo = assetBundleInfoRoot.Get(key);
		AssetBundleInfo oldAssetBundleInfo = oldAssetBundkeInfoRoot.Get(key);
		
		if(assetBundleInfo.IsSound()) {
			// The path and extension rules here must match SaveAudio exactly, or the file this
			// checks differs from the one SaveAudio writes.
			foreach(object objoo in assetBundleInfo.entries.Keys){
				
				string fileKey = (string)((!(objoo is string)) ? RuntimeServices.Coerce (objoo, typeof(string)) : objoo);
				// Runs once per key, so the folders are created here even when nothing ends up
				// being downloaded.
				string path = PrepareDownloadDirectory (assetBundleInfo);
				
				
				string ext = ".ogg";
				if (fileKey.StartsWith ("sddata"))
					ext = "_1.csv";

				if (fileKey.StartsWith ("wvdata"))
					ext = "_1.csv";
				
				if (fileKey.StartsWith ("sdinstall")) {
					path += "/install";
					ext ="_1.txt";
				}

				if (fileKey.StartsWith ("Sound_out")) {
					path += "/plist";
					ext = "_1.plist";
				}
				
				string filePath = new StringBuilder().Append (path).Append ("/").Append (fileKey).Append (ext).ToString ();
				
				if (oldAssetBundleInfo.Get (fileKey) < assetBundleInfo.Get (fileKey) || !File.Exists (filePath)) {
					
					Debug.LogWarning("exists?" + File.Exists(filePath));
					Debug.LogWarning("old? " + (oldAssetBundleInfo.Get (fileKey) < assetBundleInfo.Get (fileKey)));
					
					// Stops at the first out-of-date or missing sound file; the cache check below
					// is then skipped.
					return true;
				}
			}
			
		}

		// Uses the same URL and revision as LoadBundleCoroutine, so true here means that call
		// would download instead of reading the cache.
		if (!Caching.IsVersionCached (MakeBundleURL(key),assetBundleInfo.revision)){
			Debug.LogWarning("oldAssetBundle");
			return true;
		}

		return false;


	}

	public static void SetBundleURLRoot( string root ) { urlRoot = root; }
}
