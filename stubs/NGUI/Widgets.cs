// Stand-in for NGUI 2.x widgets and their containers (UIWidget, UILabel, UISprite, UIAtlas, BetterList,
// UIPanel, UIRoot): nothing is drawn; each holds the state the game sets and reads (text, sprite name, colour,
// depth, fill, alpha).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BetterList<T> : IEnumerable<T>
{
	readonly List<T> items = new List<T>();

	internal void Add(T item) { items.Add(item); }

	/// Removes and returns the last item; default(T) when the list is empty.
	public T Pop()
	{
		if (items.Count == 0) return default(T);
		T last = items[items.Count - 1];
		items.RemoveAt(items.Count - 1);
		return last;
	}

	public T[] ToArray() { return items.ToArray(); }

	public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }
	IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
}

public class UIAtlas : MonoBehaviour
{
	public class Sprite
	{
		public string name = "";
	}

	List<Sprite> mSprites = new List<Sprite>();
	UIAtlas mReplacement;

	/// The atlas's sprites (a prefab's atlas would list them; a blank atlas has none).
	public List<Sprite> spriteList
	{
		get { return mReplacement != null ? mReplacement.spriteList : mSprites; }
		set { if (mReplacement != null) mReplacement.spriteList = value; else mSprites = value ?? new List<Sprite>(); }
	}

	/// Another atlas that this one forwards to, so every sprite using this atlas shows the other's sprites.
	public UIAtlas replacement
	{
		get { return mReplacement; }
		set { mReplacement = value == this ? null : value; }
	}

	public Sprite GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (Sprite s in spriteList)
			if (s != null && s.name == name) return s;
		return null;
	}

	public BetterList<string> GetListOfSprites()
	{
		var list = new BetterList<string>();
		foreach (Sprite s in spriteList)
			if (s != null && !string.IsNullOrEmpty(s.name)) list.Add(s.name);
		return list;
	}

	/// The sprite named exactly so (ignoring case); else every sprite whose name holds all the
	/// space-separated words of match. An empty match gives every sprite.
	public BetterList<string> GetListOfSprites(string match)
	{
		if (string.IsNullOrEmpty(match)) return GetListOfSprites();
		var list = new BetterList<string>();
		foreach (Sprite s in spriteList)
			if (s != null && string.Equals(s.name, match, System.StringComparison.OrdinalIgnoreCase))
			{
				list.Add(s.name);
				return list;
			}
		string[] words = match.ToLowerInvariant().Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
		foreach (Sprite s in spriteList)
		{
			if (s == null || string.IsNullOrEmpty(s.name)) continue;
			string lower = s.name.ToLowerInvariant();
			bool all = true;
			foreach (string w in words) if (!lower.Contains(w)) { all = false; break; }
			if (all) list.Add(s.name);
		}
		return list;
	}

	/// An atlas with no sprites, kept out of the scene (as a prefab's atlas is).
	internal static UIAtlas Blank()
	{
		var go = new GameObject("blank atlas");
		var atlas = go.AddComponent<UIAtlas>();
		Engine.Unregister(go);
		return atlas;
	}
}

public abstract class UIWidget : MonoBehaviour
{
	Color mColor = Color.white;
	Material mMaterial;

	public Color color { get { return mColor; } set { mColor = value; } }

	/// Drawing order among the panel's widgets.
	public int depth { get; set; }

	public Material material
	{
		get
		{
			if (mMaterial == null) mMaterial = new Material { name = "UI material", shader = Shader.Find("Unlit/Transparent Colored") };
			return mMaterial;
		}
	}

	/// Puts the widget on whole pixels (no sizes are known here, so the scale stays).
	public void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
	}
}

public class UILabel : UIWidget
{
	string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }
}

public class UISprite : UIWidget
{
	UIAtlas mAtlas;
	string mSpriteName = "";
	float mFillAmount = 1f;

	/// A sprite in a prefab always has its atlas; a blank sprite gets a blank atlas (with no sprites).
	public UIAtlas atlas
	{
		get
		{
			if (mAtlas == null) mAtlas = UIAtlas.Blank();
			return mAtlas;
		}
		set { mAtlas = value; }
	}

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? ""; } }

	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }

	/// True when the atlas holds a sprite of that name.
	public bool isValid { get { return atlas.GetSprite(mSpriteName) != null; } }
}

public class UIPanel : MonoBehaviour
{
	float mAlpha = 1f;

	public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	/// Clip centre (x, y) and size (z, w).
	public Vector4 clipRange { get; set; }
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}
