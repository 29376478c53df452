// Stand-ins for WWW (real HTTP through HttpClient, only through http_proxy; file:// reads files), asset
// bundles (a zip archive: "<name>.prefab" entries are blank prefabs, other entries are TextAssets),
// Caching, and prefabs loaded from Resources ("<path>.prefab": one line per object, "a/b: UILabel, UISprite",
// or per serialized value, "a/b: UIAtlas.spriteList = x, y").
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		static readonly Dictionary<string, HttpClient> clients = new Dictionary<string, HttpClient>();
		readonly Task<(byte[] body, string error)> task;
		readonly string cacheFile;
		readonly int madeAt = Engine.FrameCount;
		AssetBundle bundle;

		public string url { get; }

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData) : this(url, postData, null) { }

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			this.url = url;
			task = Fetch(url, postData, headers);
		}

		WWW(string url, string cacheFile)
		{
			this.url = url;
			this.cacheFile = cacheFile;
			task = File.Exists(cacheFile)
				? Task.FromResult((File.ReadAllBytes(cacheFile), (string)null))
				: Fetch(url, null, null);
		}

		static HttpClient Client(string proxy)
		{
			lock (clients)
			{
				if (!clients.TryGetValue(proxy, out HttpClient c))
				{
					var handler = new HttpClientHandler { Proxy = new WebProxy(proxy) { BypassProxyOnLocal = false }, UseProxy = true };
					c = new HttpClient(handler) { Timeout = System.Threading.Timeout.InfiniteTimeSpan }; // WWW has no time limit of its own
					clients[proxy] = c;
				}
				return c;
			}
		}

		static Task<(byte[], string)> Fetch(string url, byte[] postData, Hashtable headers)
		{
			// On the device streamingAssetsPath is read through WWW; here it is a plain folder path.
			if (url.StartsWith("file://") || url.StartsWith("/"))
			{
				string path = url.StartsWith("/") ? url : Uri.UnescapeDataString(url.Substring("file://".Length));
				return Task.FromResult(File.Exists(path)
					? (File.ReadAllBytes(path), (string)null)
					: (new byte[0], "Couldn't open file " + path));
			}
			// With no proxy (the game-server stand-in) nothing is sent: no request leaves the machine.
			string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? "";
			if (proxy.Length == 0)
				return Task.FromResult((new byte[0], "Cannot connect to destination host"));
			return Task.Run(async () =>
			{
				try
				{
					var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
					if (postData != null) req.Content = new ByteArrayContent(postData);
					if (headers != null)
						foreach (DictionaryEntry h in headers)
						{
							string k = h.Key.ToString(), v = h.Value?.ToString() ?? "";
							if (k.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && req.Content != null)
								req.Content.Headers.TryAddWithoutValidation(k, v);
							else req.Headers.TryAddWithoutValidation(k, v);
						}
					using (HttpResponseMessage resp = await Client(proxy).SendAsync(req))
					{
						byte[] body = await resp.Content.ReadAsByteArrayAsync();
						string error = resp.IsSuccessStatusCode ? null : (int)resp.StatusCode + " " + resp.ReasonPhrase;
						return (body, error);
					}
				}
				catch (Exception e)
				{
					return (new byte[0], e.GetBaseException().Message);
				}
			});
		}

		/// True once the answer is there, at the earliest on the frame after the one that made it; a poll waits a
		/// little for it, so frames do not outrun the network.
		public bool isDone { get { return Engine.FrameCount > madeAt && (task.IsCompleted || task.Wait(2000)); } }

		/// <summary>
		/// Gives only 0 or 1, unlike Unity's WWW, whose progress rises through the download.
		/// </summary>
		public float progress { get { return task.IsCompleted ? 1f : 0f; } }

		// Unlike isDone, reading the answer does not wait for it: empty until it is there.
		public byte[] bytes { get { return task.IsCompleted ? task.Result.body : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public int size { get { return bytes.Length; } }
		public string error { get { return task.IsCompleted ? task.Result.error : null; } }

		public AssetBundle assetBundle
		{
			get
			{
				if (bundle == null && isDone && error == null)
				{
					if (cacheFile != null && !File.Exists(cacheFile)) File.WriteAllBytes(cacheFile, bytes);
					bundle = AssetBundle.FromBytes(bytes, url);
				}
				return bundle;
			}
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url, Caching.FileFor(url, version));
		}

		/// <summary>
		/// Does nothing, unlike Unity's WWW, where disposing aborts a running request and frees it;
		/// here the task runs on.
		/// </summary>
		public void Dispose() { }
	}

	public static class Caching
	{
		static string Folder { get { string p = Path.Combine(Application.persistentDataPath, "bundlecache"); Directory.CreateDirectory(p); return p; } }

		internal static string FileFor(string url, int version)
		{
			string key = Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(url)));
			return Path.Combine(Folder, key + "_" + version);
		}

		public static bool IsVersionCached(string url, int version) { return File.Exists(FileFor(url, version)); }
	}

	public sealed class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public sealed class AssetBundle : Object
	{
		readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
		readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		internal static AssetBundle FromBytes(byte[] data, string url)
		{
			var b = new AssetBundle { name = Path.GetFileNameWithoutExtension(url) };
			try
			{
				using (var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
					foreach (ZipArchiveEntry e in zip.Entries)
					{
						if (e.FullName.EndsWith("/")) continue;
						using (var s = e.Open()) using (var ms = new MemoryStream()) { s.CopyTo(ms); b.entries[e.FullName] = ms.ToArray(); }
					}
			}
			catch (InvalidDataException)
			{
				Debug.LogError("AssetBundle: " + url + " is not a bundle");
				return null;
			}
			return b;
		}

		public bool Contains(string name) { return Find(name, typeof(Object)) != null; }

		string Find(string name, Type type)
		{
			if (type == typeof(GameObject)) return entries.Keys.FirstOrDefault(k => k == name + ".prefab");
			return entries.Keys.FirstOrDefault(k => k == name || Path.GetFileNameWithoutExtension(k) == name && !k.EndsWith(".prefab"))
				?? entries.Keys.FirstOrDefault(k => Path.GetFileNameWithoutExtension(k) == name);
		}

		public Object Load(string name) { return Load(name, typeof(Object)); }

		public Object Load(string name, Type type)
		{
			string key = Find(name, type);
			if (key == null) return null;
			if (loaded.TryGetValue(key, out Object o)) return o;
			if (key.EndsWith(".prefab")) o = Prefabs.Build(Path.GetFileNameWithoutExtension(key), Encoding.UTF8.GetString(entries[key]));
			else o = new TextAsset(entries[key]) { name = Path.GetFileNameWithoutExtension(key) };
			loaded[key] = o;
			return o;
		}

		/// <summary>
		/// The asset is loaded before this returns, where Unity loads it over later frames.
		/// </summary>
		public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest { asset = Load(name, type) }; }

		/// <summary>
		/// The argument is ignored. Objects already loaded are dropped from the bundle's table but
		/// not destroyed. Unity, given true, destroys them.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { entries.Clear(); loaded.Clear(); destroyed = true; }
	}

	/// Prefab templates: kept out of the scene until instantiated.
	internal static class Prefabs
	{
		static readonly Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();

		internal static GameObject Load(string path)
		{
			if (cache.TryGetValue(path, out GameObject go) && go) return go;
			string file = Path.Combine(Resources.Folder, path + ".prefab");
			if (!File.Exists(file)) return null;
			go = Build(Path.GetFileName(path), File.ReadAllText(file));
			cache[path] = go;
			return go;
		}

		/// Lines "child/path: Type, Type" (an empty path is the root itself), or "child/path: Type.member = a, b"
		/// for a serialized value of a component (a list member takes each value, an object by its name);
		/// '#' starts a comment.
		internal static GameObject Build(string name, string description)
		{
			var root = new GameObject(name);
			root.SetActiveQuiet(false);
			Apply(root, description);
			Engine.Unregister(root);
			root.SetActiveQuiet(true);
			return root;
		}

		/// Gives an object the children, components and values a description lists.
		internal static void Apply(GameObject root, string description)
		{
			string name = root.name;
			foreach (string raw in description.Split('\n'))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				int colon = line.IndexOf(':');
				string path = (colon < 0 ? line : line.Substring(0, colon)).Trim();
				Transform t = path.Length == 0 ? root.transform : root.transform.Find(path);
				if (colon < 0) continue;
				if (line.IndexOf('=') > colon) { SetMember(name, t.gameObject, line.Substring(colon + 1)); continue; }
				foreach (string typeName in line.Substring(colon + 1).Split(',').Select(s => s.Trim()).Where(s => s.Length > 0))
				{
					Type type = Engine.FindType(typeName);
					if (type == null) Debug.LogError("Prefab " + name + ": unknown component " + typeName);
					else if (t.gameObject.FindComponent(type) == null) t.gameObject.AddComponent(type);
				}
			}
		}

		/// A serialized value; an object value is found by its path under the root, when one is given.
		internal static void SetMember(string prefab, GameObject go, string assignment, GameObject root = null)
		{
			string[] sides = assignment.Split(new[] { '=' }, 2);
			string[] target = sides[0].Trim().Split('.');
			string[] values = sides[1].Split(',').Select(v => v.Trim()).Where(v => v.Length > 0).ToArray();
			Type type = target.Length == 2 ? Engine.FindType(target[0]) : null;
			Component c = type == null ? null : go.FindComponent(type) ?? go.AddComponent(type);
			var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public;
			System.Reflection.PropertyInfo p = type?.GetProperty(target[target.Length - 1], flags);
			System.Reflection.FieldInfo f = p == null ? type?.GetField(target[target.Length - 1], flags) : null;
			Type memberType = p?.PropertyType ?? f?.FieldType;
			if (memberType == null || p != null && !p.CanWrite) { Debug.LogError("Prefab " + prefab + ": no member " + sides[0].Trim()); return; }
			object value;
			if (memberType.IsArray)
			{
				var array = Array.CreateInstance(memberType.GetElementType(), values.Length);
				for (int i = 0; i < values.Length; i++) array.SetValue(Value(values[i], memberType.GetElementType(), root), i);
				value = array;
			}
			else if (memberType.IsGenericType && memberType.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(memberType);
				foreach (string v in values) list.Add(Value(v, memberType.GetGenericArguments()[0], root));
				value = list;
			}
			else value = Value(string.Join(", ", values), memberType, root);
			if (p != null) p.SetValue(c, value); else f.SetValue(c, value);
		}

		static object Value(string text, Type type, GameObject root)
		{
			if (type == typeof(string)) return text;
			if (root != null && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
			{
				GameObject go = root.transform.FindExisting(text)?.gameObject;
				return go == null || type == typeof(GameObject) ? go : type == typeof(Transform) ? go.transform : (object)go.FindComponent(type);
			}
			if (type.IsEnum) return Enum.Parse(type, text);
			if (type.IsPrimitive) return Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
			if (type == typeof(Vector3))
			{
				float[] xyz = text.Split(',').Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
				return new Vector3(xyz[0], xyz[1], xyz[2]);
			}
			object o = Activator.CreateInstance(type);
			var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public;
			System.Reflection.FieldInfo nf = type.GetField("name", flags);
			if (nf != null) nf.SetValue(o, text); else type.GetProperty("name", flags)?.SetValue(o, text);
			return o;
		}
	}
}
