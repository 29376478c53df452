using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Extension methods shared by the game's behaviours: coroutines started from a callable, lookups by
/// name anywhere under an object, and the UIUtil helpers in their extension-method form.
/// </summary>
public static class ExtensionsModule
{
	public static Coroutine StartCoroutine(this MonoBehaviour mb, CompilerGenerated.CoroutineDelegate f)
	{
		return mb.StartCoroutine(f());
	}

	public static Coroutine StartCoroutine(this MonoBehaviour mb, SafeIEnumeratorHandle h)
	{
		return mb.StartCoroutine(h.Run());
	}

	/// <summary>
	/// Depth-first search of the whole hierarchy under obj (obj itself excluded); null when absent.
	/// </summary>
	public static GameObject FindDescendant(this GameObject obj, string name)
	{
		foreach (Transform child in obj.transform)
		{
			if (child.name == name)
			{
				return child.gameObject;
			}
			GameObject found = FindDescendant(child.gameObject, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static GameObject FindDescendant(this Component c, string name)
	{
		return FindDescendant(c.gameObject, name);
	}

	public static GameObject GetChildObject(this GameObject obj, string path)
	{
		return UIUtil.GetChildObject(obj, path);
	}

	public static GameObject TryGetChildObject(this GameObject obj, string path)
	{
		return UIUtil.TryGetChildObject(obj, path);
	}

	public static GameObject CloneGameObject(this GameObject src_obj, string new_name)
	{
		return UIUtil.CloneGameObject(src_obj, new_name);
	}

	public static void DoRepositionGrid(this GameObject obj)
	{
		UIUtil.DoRepositionGrid(obj);
	}
}
