/*
 * Describes downloadable asset bundles. A root table maps each bundle file name to an
 * AssetBundleInfo, and each AssetBundleInfo maps entry names to integers and keeps flags in a meta
 * table. Values in the root may be built AssetBundleInfo objects or raw Hashtables from parsing,
 * and Get builds the latter when they are read. CountForDownloadTask counts one task per bundle
 * plus one per entry of each sound bundle.
 */
using System;
using System.Collections;

[System.Serializable]
public class AssetBundleInfoRoot : JsonBase
{
    public int revision;
    public Hashtable bundles;

    public AssetBundleInfoRoot()
    {
        bundles = new Hashtable();
    }

    public void Set(String fileName, AssetBundleInfo v)
    {
        bundles[fileName] = v;
    }

    public AssetBundleInfo Get(String fileName)
    {
        // A raw Hashtable is built into an AssetBundleInfo on each call and is not stored back. An
        // unknown name yields a new empty info, not null.
        AssetBundleInfo v = bundles[fileName] as AssetBundleInfo;
        if (v == null)
        {
            if (bundles[fileName] is Hashtable)
            {
                v = JsonUtil.Build<AssetBundleInfo>(bundles[fileName] as Hashtable);
            }
            else
            {
                v = new AssetBundleInfo();
            }
        }
        return v;
    }

    public int CountForDownloadTask()
    {
        var count = bundles.Keys.Count;
        // Example: bundles a and b, where b is flagged as voice and has 3 entries, give a count of
        // 2 + 3 = 5.
        foreach (var key in (new ArrayList(bundles.Keys)).ToArray() )
        {
            var info = Get((string)key);
            if(info.IsSound())
            {
                count += info.entries.Keys.Count;
            }
        }
        return count;
    }
}

[System.Serializable]
public class AssetBundleInfo : JsonBase
{
	public int revision;
	public Hashtable entries;
    public Hashtable meta;
	
	public AssetBundleInfo()
	{
		this.entries = new Hashtable();
        this.meta = new Hashtable();
	}
	
	public void Set(String fileName, int v)
	{
		this.entries[fileName] = v;
	}
	
	public int Get(String fileName)
	{
		var v = this.entries[fileName];
		// A name with no entry reads as 0.
		return v == null ? 0 : Convert.ToInt32(v);
	}

    public void SetMeta(String fileName, Object v)
    {
        this.meta[fileName] = v;
    }

    public bool IsSe()
    {
        // A flag missing from meta reads as false, so a bundle counts as sound only after one of
        // the Set calls or a loaded meta value.
        var v = this.meta["IsSe"];
        return v == null ? false : Convert.ToBoolean(v);
    }

    public bool IsBgm()
    {
        var v = this.meta["IsBgm"];
        return v == null ? false : Convert.ToBoolean(v);
    }

    public bool IsVoice()
    {
        var v = this.meta["IsVoice"];
        return v == null ? false : Convert.ToBoolean(v);
    }

    public void SetSe()
    {
        this.meta["IsSe"] = true;
    }

    public void SetBgm()
    {
        this.meta["IsBgm"] = true;
    }

    public void SetVoice()
    {
        this.meta["IsVoice"] = true;
    }

    public bool IsSound()
    {
        return IsVoice() || IsSe() || IsBgm();
    }
}
