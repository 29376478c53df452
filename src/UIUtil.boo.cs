/*
 * Wraps common Unity and NGUI operations on GameObjects found by transform path, such as label
 * text and color, sprites and atlases, grid layout, slider and scroll values, active state and
 * animations; most of them log a warning and do nothing when the object or component is missing.
 * The collider and component enable setters return an ICallable that restores the previous state,
 * and DisableColliderAndButtonSoundForChild merges these per child into one undo. The grid helpers
 * share one name format: templates are renamed to indexed names, cells are found or cloned by
 * index, and surplus cells are hidden. AssetBundleAtlasLoader caches atlases per bundle name
 * across loads and records the objects it touched until StartFinishProcess clears both.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text.RegularExpressions;
using Boo.Lang;
using UnityEngine;


/// <summary>
/// Adapts a plain Action to Boo's ICallable; Call ignores its arguments and returns null.
/// </summary>
[Serializable]
public class CallbackCallable : ICallable
{
	private readonly Action callback;

	public CallbackCallable(Action callback)
	{
		this.callback = callback;
	}

	public object Call(object[] args)
	{
		callback();
		return null;
	}
}

[Serializable]
public class UIUtil
{
	
	/// <summary>
	/// Transform.Find resolves path relative to obj and accepts nested slash-separated names; a
	/// miss logs a warning and returns null.
	/// </summary>
	public static GameObject GetChildObject(GameObject obj, string path)
	{
		var child = (obj.transform.Find(path));
		if (child == null)
		{
			Debug.LogWarning("Child not found. obj name:" + obj.name + ", path:" + path);
			return null;
		}
		return child.gameObject;
	}



	/// <summary>
	/// Silent variant for lookups where a miss is expected, such as trying several candidate paths.
	/// </summary>
	public static GameObject TryGetChildObject(GameObject obj, string path)
	{
		var child = (obj.transform.Find(path));
		return ((child == null) ? null : child.gameObject);
	}



	/// <summary>
	/// Array order is priority: the first path that resolves wins, and the warning names only the
	/// first candidate.
	/// </summary>
	public static GameObject GetChildObjectFromPathArray(GameObject root, string[] path_arr)
	{
		GameObject obj = null;
		foreach(string path in path_arr)
		{
			obj = UIUtil.TryGetChildObject(root, path);
			if (obj != null)
			{
				return obj;
			}
		}
		Debug.LogWarning("Child not found. obj name:" + root.name + ", first_path:" + path_arr[0]);
		return null;
	}



	public static void SetLabelText(GameObject obj, string text)
	{
		// A null obj returns quietly because the path overloads pass in GetChildObject's null,
		// which has already logged a warning.
		if (obj == null)
			return;
		
		var label = (obj.GetComponent<UILabel>());
		if (label == null)
		{
			Debug.LogWarning("UILabel not found. object name:" + obj.name);
		}
		else
		{
			label.text = text;
		}
	}



	public static void SetLabelText(GameObject root, string path, string text)
	{
		UIUtil.SetLabelText(UIUtil.GetChildObject(root, path), text);
	}



	public static void SetLabelColor(GameObject obj, Color color)
	{
		if (obj == null)
			return;
		
		var label = (obj.GetComponent<UILabel>());
		if (label == null)
		{
			Debug.LogWarning("UILabel not found. object name:" + obj.name);
		}
		else
		{
			label.color = color;
		}
	}



	public static void SetLabelColor(GameObject root, string path, Color color)
	{
		UIUtil.SetLabelColor(UIUtil.GetChildObject(root, path), color);
	}



	public static void LabelMakePixelPerfect(GameObject obj)
	{
		if (obj == null)
			return;
		
		var label = (obj.GetComponent<UILabel>());
		if (label == null)
		{
			Debug.LogWarning("UILabel not found. object name:" + obj.name);
		}
		else
		{
			label.MakePixelPerfect();
		}
	}



	public static void SetChildActive(GameObject root, string path, bool visible)
	{
		// The bool conversion uses Unity object truthiness, which is false for destroyed objects
		// as well as null.
		if ((bool)((root)))
		{
			var obj_tra = (root.transform.Find(path));
			if (obj_tra == null)
			{
				Debug.LogWarning("Child not found. root name:" + root.name + ", path:" + path);
			}
			else
			{
				GameObject obj = obj_tra.gameObject;
				// SetActive is called only when the state actually changes.
				if ((obj.activeSelf != visible))
				{
					obj.SetActive(visible);
				}
			}
		}
	}



	public static void SetActive(GameObject obj)
	{
		if ((bool)obj && !obj.activeSelf)
		{
			obj.SetActive(true);
		}
	}

	public static void SetInActive(GameObject obj)
	{
		if ((bool)obj && obj.activeSelf)
		{
			obj.SetActive(false);
		}
	}

	public static void DoRepositionGrid(GameObject obj)
	{
		if (obj == null)
			return;
		
		var grid = (obj.GetComponent<UIGrid>());
		if (grid == null)
		{
			Debug.LogWarning("UIGrid not found. object name:" + obj.name);
		}
		else
		{
			grid.Reposition();
		}
	}



	public static void DoRepositionGrid(GameObject root, string path)
	{
		UIUtil.DoRepositionGrid(UIUtil.GetChildObject(root, path));
	}



	public static void SetScrollBarValue(GameObject obj, int val)
	{
		if (obj == null)
			return;
		
		var scroll = (obj.GetComponent<UIScrollBar>());
		scroll.scrollValue = (float)val;
	}



	public static void SetScrollBarValue(GameObject root, string path, int val)
	{
		UIUtil.SetScrollBarValue(UIUtil.GetChildObject(root, path), val);
	}



	/// <summary>
	/// Reparenting through Transform.parent keeps the world transform, which alters local values,
	/// so z position and local scale are copied back from the source afterwards.
	/// </summary>
	public static GameObject CloneGameObject(GameObject src_obj, string new_name)
	{
		var cln_obj = ((GameObject)GameObject.Instantiate(src_obj));
		cln_obj.name = new_name;
		var cln_tra = (cln_obj.transform);
		cln_tra.parent = src_obj.transform.parent;
		var lp = cln_tra.localPosition;
		lp.z = src_obj.transform.localPosition.z;
		cln_tra.localPosition = lp;
		cln_tra.localScale = src_obj.transform.localScale;
		return cln_obj;
	}



	/// <summary>
	/// Coroutine that plays the first AnimationState whose name contains find_str and waits until
	/// the Animation stops; every path yields at least once, so a caller's yield always takes a
	/// frame.
	/// </summary>
	public static IEnumerator StartAnimation(GameObject obj, string find_str)
	{
		if ((bool)((obj)))
		{
			var anime = (obj.GetComponent<UnityEngine.Animation>());
			if (anime == null)
			{
				Debug.LogWarning("animation not found. object name:" + obj.name);
			    yield return null;
			    yield break;
			}
			string anime_name = null;
			foreach(UnityEngine.AnimationState a in (anime))
			{
				if ((a.name.IndexOf(find_str) >= 0))
				{
					anime_name = a.name;
					break;
				}
			}
			if (anime_name == (string)null)
			{
				Debug.LogWarning("in animation not found. object name:" + obj.name);
			    yield return null;
			    yield break;
			}
			anime.Play(anime_name);
			// One frame passes after Play before isPlaying is polled.
			yield return null;
			while ((anime.isPlaying))
			{
				yield return null;
			}
		}
		else
		{
			yield return null;
		}
	}



	public static IEnumerator StartInAnimation(GameObject obj)
	{
		// Matches by substring, so a state named "window_in" is selected.
		return UIUtil.StartAnimation(obj, "_in");
	}



	public static IEnumerator StartOutAnimation(GameObject obj)
	{
		return UIUtil.StartAnimation(obj, "_out");
	}



	/// <summary>
	/// i advances even when a template is missing, so each name stays tied to its array position:
	/// {"A","B"} with "cell{0}" renames A to cell0 and B to cell1.
	/// </summary>
	public static void RenameTemplates(GameObject obj, string[] temlate_names, string name_fmt)
	{
		int i = 0;
		foreach(string temlate_name in temlate_names)
		{
			var child = (obj.transform.Find(temlate_name));
			if ((child != null))
			{
				((Component)child).gameObject.name = string.Format(name_fmt, i);
			}
			i = (int)(i + 1);
		}
	}



	/// <summary>
	/// Reuses the cell named by idx, or clones the template at idx modulo the template count, so
	/// templates cycle: with two templates, idx 5 clones cell1 into cell5. The template cells must
	/// already carry formatted names, as RenameTemplates gives them.
	/// </summary>
	public static GameObject GetGridCellObject(GameObject grid_obj, int idx, string[] temlate_names, string name_fmt)
	{
		string cell_name = string.Format(name_fmt, idx);
		var exist_tra = (grid_obj.transform.Find(cell_name));
		if ((exist_tra != null))
		{
			return ((Component)exist_tra).gameObject;
		}
		else
		{
			string templ_name = string.Format(name_fmt, (idx % temlate_names.Length));
			var templ_tra = (grid_obj.transform.Find(templ_name));
			GameObject new_obj = UIUtil.CloneGameObject(((Component)templ_tra).gameObject, cell_name);
			return new_obj;
		}
	}



	/// <summary>
	/// Deactivates consecutive cells from obj_idx up to the first missing name. With cells 0 to 7
	/// and obj_idx 5, it hides 5, 6 and 7 and stops at 8. A hidden cell is later returned by
	/// GetGridCellObject still inactive.
	/// </summary>
	public static void HideOverGridCellObjects(GameObject grid_obj, int obj_idx, string name_fmt)
	{
		while (true)
		{
			int idx = obj_idx++;
			string cell_name = string.Format(name_fmt, idx);
			var exist_tra = (grid_obj.transform.Find(cell_name));
			if ((exist_tra == null))
			{
				break;
			}
			else
			{
				((Component)exist_tra).gameObject.SetActive(false);
			}
		}
	}



	public static void SetSliderValue(GameObject obj, double val)
	{
		var slider = (obj.GetComponent<UISlider>());
		if (slider == null)
		{
			Debug.LogWarning("UISlider not found. object name:" + obj.name);
		}
		else
		{
			double sVal = val;
			// Clamps to the range 0 to 1, so 1.3 becomes 1 and -0.2 becomes 0.
			sVal = (double)Math.Min(sVal, 1d);
			sVal = (double)Math.Max(sVal, (double)0);
			slider.sliderValue = (float)sVal;
		}
	}



	public static void SetSpriteName(GameObject obj, string spritename)
	{
		if (obj == null)
			return;
		
		var sprite = (obj.GetComponent<UISprite>());
		if (sprite == null)
		{
			Debug.LogWarning("UISprite not found. object name:" + obj.name);
		}
		else
		{
			var atlas = (sprite.atlas);
			// When the atlas lists no sprite for this name, the name falls back to the entry Pop
			// returns from the atlas's full sprite list.
			string[] sprite_names = atlas.GetListOfSprites(spritename).ToArray();
			if (sprite_names == null || sprite_names.Length == 0)
			{
				Debug.LogWarning("Sprite not found. atlas name=" + atlas.name + ", sprite name=" + spritename);
			    spritename = atlas.GetListOfSprites().Pop();
			}
			sprite.spriteName = spritename;
		}
	}



	public static void SetSpriteName(GameObject root, string path, string spritename)
	{
		UIUtil.SetSpriteName(UIUtil.GetChildObject(root, path), spritename);
	}



	public static void SetAtlas(GameObject obj, UIAtlas atlas, string spritename)
	{
		// Unlike the setters above, a null obj raises an assertion failure instead of returning.
		if (obj == null)
			throw new Boo.Lang.Runtime.AssertionFailedException("Empty obj.");
		
		var sprite = (obj.GetComponent<UISprite>());
		if (sprite == null)
		{
			Debug.LogWarning("UISprite not found. object name:" + obj.name);
		}
		else
		{
			if ((atlas == null))
			{
				Debug.LogWarning("Empty atlas.");
				// A null atlas falls back to the sprite's current atlas, so only the sprite name
				// changes.
				atlas = sprite.atlas;
			}
			string[] sprite_names = atlas.GetListOfSprites(spritename).ToArray();
			if (sprite_names == null || sprite_names.Length == 0)
			{
				Debug.LogWarning("Sprite not found. atlas name=" + atlas.name + ", sprite name=" + spritename);
			    spritename = atlas.GetListOfSprites().Pop();
			}
			// The new atlas becomes the replacement of the sprite's current atlas rather than
			// being assigned to the sprite, so sprite.atlas keeps referring to the same object.
			if ((sprite.atlas != atlas))
				sprite.atlas.replacement = atlas;
			// Clearing the name first means assigning the same name again still counts as a
			// change.
			sprite.spriteName = string.Empty;
			sprite.spriteName = spritename;
		}
	}



	/// <summary>
	/// Clears the replacement that SetAtlas set on the sprite's atlas and resets the name to the
	/// Pop fallback.
	/// </summary>
	public static void ReleaseAtlas(GameObject obj)
	{
		if (obj == null)
			throw new Boo.Lang.Runtime.AssertionFailedException("Empty obj.");
		
		var sprite = (obj.GetComponent<UISprite>());
		if (sprite == null)
		{
			Debug.LogWarning("UISprite not found. object name:" + obj.name);
		}
		else
		{
			sprite.atlas.replacement = (UIAtlas)null;
			sprite.spriteName = sprite.atlas.GetListOfSprites().Pop();
		}
	}



	/// <summary>
	/// Returns null when there is no collider or it is already in the requested state; otherwise it
	/// returns a callable that restores the captured previous value, so callers must null-check
	/// before invoking it.
	/// </summary>
	public static ICallable SetColliderEnable(GameObject obj, bool valid)
	{
		var coll = (obj.GetComponent<Collider>());
		if (coll == null)
		{
			Debug.LogWarning("Collider not found. object name:" + obj.name);
			return null;
		}
		if ((coll.enabled == valid))
		{
			return null;
		}
		var cur_val = (coll.enabled);
		coll.enabled = valid;
		return new CallbackCallable(delegate
		{
			coll.enabled = cur_val;
		});
	}



	public static ICallable SetColliderEnable(GameObject root, string path, bool valid)
	{
		var child = (UIUtil.GetChildObject(root, path));
		return UIUtil.SetColliderEnable(child, valid);
	}



	/// <summary>
	/// Same restore pattern as SetColliderEnable, applied to any MonoBehaviour's enabled flag.
	/// </summary>
	private static ICallable SetComponentEnable_Base(MonoBehaviour cp, bool valid)
	{
		if ((cp.enabled == valid))
		{
			return null;
		}
		var cur_val = (cp.enabled);
		cp.enabled = valid;
		return new CallbackCallable(delegate
		{
			cp.enabled = cur_val;
		});
	}



	public static ICallable SetComponentEnable<T>(GameObject obj, bool valid)where T : UnityEngine.MonoBehaviour
	{
		var cp = (obj.GetComponent<T>());
		if (cp == null)
		{
			Debug.LogWarning("Component not found. component name:" + typeof(T) + ", object name:" + obj.name);
			return null;
		}
		return UIUtil.SetComponentEnable_Base(cp, valid);
	}



	public static void UpdateImageButton(GameObject obj)
	{
		var img_btt = (obj.GetComponent<UIImageButton>());
		if (img_btt == null)
		{
			Debug.LogWarning("UIImageButton not found. object name:" + obj.name);
			return;
		}
		// Flipping isEnabled and flipping it back leaves the value unchanged but runs the setter
		// twice, so the button updates itself for its current state.
		var enb = (img_btt.isEnabled);
		img_btt.isEnabled = !enb;
		img_btt.isEnabled = enb;
	}



	public static void UpdateImageButton(GameObject root, string path)
	{
		UIUtil.UpdateImageButton(UIUtil.GetChildObject(root, path));
	}



	public static void EachChildObject(GameObject obj, Action<GameObject> cb)
	{
		var tra = (obj.transform);
		// Visits only direct children, using the child count captured before the loop.
		int mxi = tra.childCount;

		for (int i = 0; i < mxi; i++)
		{
			var child = (UnityEngine.Component)tra.GetChild(i);
			cb(child.gameObject);
		}
	}



	public static void EachChildObject(GameObject root, string path, Action<GameObject> cb)
	{
		UIUtil.EachChildObject(UIUtil.GetChildObject(root, path), cb);
	}



	/// <summary>
	/// For every direct child except ignore_obj, disables the collider, UIButtonMessage and
	/// KDEUIButtonSound and keeps each restorer; entries are null when nothing changed or the
	/// component was missing. The returned callable runs the non-null restorers in order.
	/// </summary>
	public static ICallable DisableColliderAndButtonSoundForChild(GameObject parent, GameObject ignore_obj)
	{
		var list = (new Boo.Lang.List());
		UIUtil.EachChildObject(parent, delegate(GameObject obj)
		{
			if (ignore_obj != obj)
			{
				((Boo.Lang.List)list).Add(UIUtil.SetColliderEnable(obj, false));
				((Boo.Lang.List)list).Add(UIUtil.SetComponentEnable<UIButtonMessage>(obj, false));
				((Boo.Lang.List)list).Add(UIUtil.SetComponentEnable<KDEUIButtonSound>(obj, false));
			}
		});
		return new CallbackCallable(delegate
		{
			foreach(ICallable cbl in (list))
			{
				if ((cbl != null))
				{
					cbl.Call(new object[0]);
				}
			}
		});
	}
}

/// <summary>
/// Component that holds an ICallable and invokes it with no arguments when OnTrigger runs.
/// </summary>
[Serializable]
public class TriggerCallable : MonoBehaviour
{
	public ICallable trigger;
	
	public void OnTrigger()
	{
		trigger.Call(new object[0]);
	}



	/// <summary>
	/// Ensures obj has a TriggerCallable and a UIButtonMessage and points the message at OnTrigger
	/// on the same object, so button events run cb; a previous trigger is replaced.
	/// </summary>
	public static void SetMessageTrigger(GameObject obj, ICallable cb)
	{
		var trg = (obj.GetComponent<TriggerCallable>());
		if (trg == null)
		{
			obj.AddComponent<TriggerCallable>();
			trg = (obj.GetComponent<TriggerCallable>());
		}
		trg.trigger = cb;
		var msg = (obj.GetComponent<UIButtonMessage>());
		if (msg == null)
		{
			obj.AddComponent<UIButtonMessage>();
			msg = (obj.GetComponent<UIButtonMessage>());
		}
		msg.functionName = "OnTrigger";
		msg.target = obj;
	}
}

[Serializable]
public class AssetBundleAtlasLoader
{
	
	/// <summary>
	/// Atlas cache keyed by bundle name, filled by StartLoadAndSetAtlasSprite.
	/// </summary>
	private Dictionary<string, UIAtlas> asset_bundle_dic;
	
	/// <summary>
	/// Objects that received an atlas, re-toggled in StartFinishProcess.
	/// </summary>
	private LinkedList<GameObject> object_list;

	/// <summary>
	/// Splits on either forward slash or backslash.
	/// </summary>
	[NonSerialized]
	private static readonly Regex path_separator = new Regex("[\\/]");
	
	public AssetBundleAtlasLoader()
	{
		asset_bundle_dic = (new Dictionary<string, UIAtlas>());
		object_list = (new LinkedList<GameObject>());
	}



	public IEnumerator StartLoadAndSetAtlasSprite(GameObject obj, string path)
	{
		// "icons/sword" gives bundle "icons" and sprite "sword"; a path with no separator leaves
		// the sprite name empty.
		var path_arr = path_separator.Split(path);
		var asset_bundle_name = "items0_atlas";
		var sprite_name = (string.Empty);
		if ((path_arr.Length > 0))
			asset_bundle_name = path_arr[0];
		if ((path_arr.Length > 1))
			sprite_name = path_arr[1];
		UIAtlas atlas = null;
		if (!asset_bundle_dic.TryGetValue(asset_bundle_name, out atlas))
		{
			Action<bool> finish_cb = delegate(bool v)
			{
				if ((v))
				{
					Debug.Log("AssetBundleLoad:" + v + ", name=" + asset_bundle_name);
				}
				else
				{
					Debug.LogError("Failed AssetBundleLoad! " + asset_bundle_name);
				}
			};
			// finish_cb only logs, so execution continues after a failed load and relies on the
			// prefab null check below.
			yield return AssetBundleLoader.Instance.LoadBundle(asset_bundle_name, finish_cb);
			// Expects a prefab inside the bundle with the same name as the bundle that carries the
			// UIAtlas.
			var prefab = AssetBundleLoader.Instance.Load<UnityEngine.GameObject>(asset_bundle_name, asset_bundle_name);
			if ((prefab == null))
			{
				Debug.LogError("prefab is null. name=" + asset_bundle_name);
				yield break;
			}
			atlas = prefab.GetComponent<UIAtlas>();
			if ((atlas == null))
			{
				Debug.LogError("atlas is null. name=" + asset_bundle_name);
				yield break;
			}
			prefab.SetActive(false);
			AssetBundleLoader.Instance.UnloadBundle(asset_bundle_name);
			// Once cached, later calls for the same bundle skip loading entirely.
			asset_bundle_dic.Add(asset_bundle_name, atlas);
		}
		else
		{
			// The cached path also yields one frame, so both paths wait before applying the atlas.
			yield return null;
		}
		UIUtil.SetAtlas(obj, atlas, sprite_name);
		var idx = 0;
		var child_sprites = (obj.GetComponentsInChildren<UISprite>());
		foreach(UISprite cs in (child_sprites))
		{
			// Swaps each child sprite material's shader for the one Shader.Find returns under the
			// same name.
			var sprite_shader = (cs.material.shader);
			cs.material.shader = UnityEngine.Shader.Find(sprite_shader.name);
			idx = (int)(idx + 1);
		}
		(object_list as LinkedList<GameObject>).AddLast(obj);
	}

	/// <summary>
	/// Logs each cached bundle name and drops the cache, then a frame later toggles every recorded
	/// object off and on, clears the list and calls UnloadUnusedAssets so atlases no longer
	/// referenced can be freed.
	/// </summary>
	public IEnumerator StartFinishProcess()
	{
		foreach(KeyValuePair<string, UIAtlas> row in asset_bundle_dic)
		{
			Debug.Log("UnloadBundle. " + row.Key);
		}
		asset_bundle_dic = (new Dictionary<string, UIAtlas>());
		yield return null;
		foreach(GameObject obj in (object_list as LinkedList<GameObject>))
		{
			obj.SetActive(false);
			obj.SetActive(true);
		}
		object_list = (new LinkedList<GameObject>());
		UnityEngine.Resources.UnloadUnusedAssets();
	}

}
