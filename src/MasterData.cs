/*
 * Keeps all master records in memory in a static table, keyed first by record type and then by
 * each record's Primary key, and persists them to a MessagePack file. The setters insert or
 * replace records by key, from built objects or from JSON hashtables, apply optional deletions and
 * set a modified flag. Save writes only when that flag is set. Load reads the file back through
 * the same setters and then clears the flag. Save and Load both walk MASTER_DATA_CLASSES and name
 * each file section by the type's name.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

[Serializable]
public partial class MasterData {

	[NonSerialized]
	public const String FormatVersionKey = "FormatVersion";
	
	[NonSerialized]
	static private bool modified = false;
	[NonSerialized]
	static private int FormatVersion;
	 
	/// <summary>
	/// Types written by Save and read by Load, in this order; a type not listed here stays in
	/// memory but is never saved to the file.
	/// </summary>
	[NonSerialized]
	static readonly object[] MASTER_DATA_CLASSES = {    typeof(HeroinMaster),
														typeof(TicketMaster),
														typeof(HeroinVoiceMaster),
		                                                typeof(HeroinCostumeMaster),
														typeof(HeroinItemConditionMaster),
														typeof(HeroinLevelMaster),
														typeof(ItemMaster),
														typeof(CardMixMaster),
														typeof(HeroinItemConditionMaster),
														typeof(AlbumMaster),
														typeof(TicketPackMaster),
														typeof(HeroinMoodMaster),
														typeof(ShopMaster),
														typeof(TicketPackMaster),
													};
	/// <summary>
	/// The outer key is the record type and the inner key is Primary(). A later record with the
	/// same key replaces the earlier one.
	/// </summary>
	[NonSerialized]
	static private Dictionary<Type, Dictionary<int, BasicMasterData> > masterRoot 
		                                        = new Dictionary<Type, Dictionary<int, BasicMasterData>>();
	
	/// <summary>
	/// Drops all records but leaves modified as it was, so if modified is false a following Save
	/// writes nothing.
	/// </summary>
	public static void Reset()
	{
		masterRoot = new Dictionary<Type, Dictionary<int, BasicMasterData>>();
	}
	
	/// <summary>
	/// Puts the caller's dictionary instance in place of the whole table for T; any records already
	/// held for T are discarded.
	/// </summary>
	public static void SetMastersDictionary(Type T, Dictionary<int, BasicMasterData> masters)
	{
		UnityEngine.Debug.Log("[MasterData:" + T + "]"+ "SetMastersDictionary num = " + masters.Count + "\n");
		masterRoot[T] = masters;
		modified = true;
	}

	public static void SetMasters<T>(T[] masters, int[] deletes) where T : BasicMasterData{
		UnityEngine.Debug.Log("[MasterData:"+typeof(T)+"]"+"SetMasters num = " + masters.Length + "\n");
		foreach (var master in masters)
		{
			SetMaster(master);
		}
		if (deletes!=null)
		{
			foreach (int id in deletes)
			{
				// Deletions run after inserts, so an id in both lists ends up removed. The lookup
				// needs a table for T, which exists once any record of T was set; with an empty
				// masters array and no prior table it throws KeyNotFoundException.
				if (masterRoot[typeof(T)].ContainsKey(id))
				{
					masterRoot[typeof(T)].Remove(id);
				}
			}
		}
		modified = true;
	}

	public static void SetMasters<T>(Hashtable[] masters, int[] deletes) where T : BasicMasterData
	{
        SetMasters(typeof(T), masters, deletes);
	}

    public static void SetMasters(Type T, Hashtable[] masters, int[] deletes)
    {
        var s = "[MasterData:" + T + "]" + "SetMasters num = " + masters.Length + "\n";
        UnityEngine.Debug.Log(s);
        foreach (Hashtable master in masters)
        {
            SetMaster(T, master);
        }
        if (deletes != null)
        {
            foreach (int id in deletes)
            {
                if (masterRoot[T].ContainsKey(id))
                {
                    masterRoot[T].Remove(id);
                }
            }
        }
        modified = true;
    }

    public static void SetMaster<T>(Hashtable v) where T : BasicMasterData
    {
        SetMaster(typeof(T), v);
    }

    /// <summary>
    /// Creates an empty T through its parameterless constructor, fills it from the hashtable, then
    /// stores it under its Primary key. If T does not derive from BasicMasterData, the cast gives
    /// null and the next call throws.
    /// </summary>
    public static void SetMaster(Type T, Hashtable v)
    {
        if (!masterRoot.ContainsKey(T))
        {
            masterRoot[T] = new Dictionary<int, BasicMasterData>();
        }
        BasicMasterData master = Activator.CreateInstance(T) as BasicMasterData;
        master.BuildFromJsonHash(v);
        masterRoot[T][master.Primary()] = master;
        modified = true;
    }

    public static void SetMaster<T>(T master) where T : BasicMasterData
    {
		if (!masterRoot.ContainsKey(typeof(T)))
		{
			masterRoot[typeof(T)] = new Dictionary<int, BasicMasterData>();
		}
		masterRoot[typeof(T)][master.Primary()] = master;
		modified = true;
	}

    /// <summary>
    /// Copies the stored instances into a new list, so the caller can iterate while the table
    /// changes. An unknown type gives an empty list.
    /// </summary>
    public static IEnumerable<BasicMasterData> GetMasters(Type type)
    {
        var l = new LinkedList<BasicMasterData>();
		if (!masterRoot.ContainsKey(type))
		{
			return l;
		}
        foreach (var kv in masterRoot[type])
        {
            l.AddLast(kv.Value);
        }
        return l;
    }

	/// <summary>
	/// Unlike GetMasters, this throws KeyNotFoundException when no record of T was set. It returns
	/// the live dictionary, so edits to it do not set modified.
	/// </summary>
	public static Dictionary<int, BasicMasterData> GetMastersDictionary<T>() where T : BasicMasterData
	{
		return masterRoot[typeof(T)];
	}

    /// <summary>
    /// Builds a throwaway instance to read classname, which by default is the type's full name.
    /// That name is the section key in the saved file, so renaming a class stops Load from finding
    /// its saved section.
    /// </summary>
    private static string GetMasterClassName(Type cls)
    {
        UnityEngine.Debug.Log((Activator.CreateInstance(cls) as BasicMasterData).classname.ToString());
        return (Activator.CreateInstance(cls) as BasicMasterData).classname;
    }

    private static Hashtable[] GetDictionaryArray(Type type)
    {
				UnityEngine.Debug.Log("[MasterData] get masterdata for save "+type+"\n");
        if (!masterRoot.ContainsKey(type))
        {
            return new Hashtable[0];
        };
        // Turns each stored record into a JSON hashtable and collects them into an array in
        // dictionary order.
        return (
            new ArrayList(
                new LinkedList<Hashtable>(
                    from id_and_master in masterRoot[type] select id_and_master.Value.ToJsonHash()
                )
            )
        ).ToArray(typeof(Hashtable)) as Hashtable[];
    }

    /// <summary>
    /// Expects the unpacked value to be an object array; elements that are not Hashtables become
    /// null entries, and a missing key gives an empty array.
    /// </summary>
    private static Hashtable[] GetDictionaryArray(Hashtable dict, String key)
    {
        Hashtable[] v;
        if (dict.ContainsKey(key))
        {
            UnityEngine.Debug.Log("" + dict[key]);
            Object[] v_ = dict[key] as Object[];
            LinkedList<Hashtable> l = new LinkedList<Hashtable>();
            foreach (object maybe_hash in v_)
            {
                l.AddLast(maybe_hash as Hashtable);
            }
            v = l.ToArray<Hashtable>();
        }
        else
        {
            v = new Hashtable[0];
        }
        return v;
    }
	
	/// <summary>
	/// Returns without writing when nothing has changed since the last Save or Load. The file holds
	/// a FormatVersion entry set to 1, plus one array per listed type.
	/// </summary>
	static public void Save(String path)
    {
		if(!modified)
		{
			return;
		}
	
        FormatVersion = 1;
        Hashtable dict = new Hashtable();
        dict[FormatVersionKey] = FormatVersion;
		String MasterClass;
		
        foreach (object cls in MASTER_DATA_CLASSES)
        {
			MasterClass=GetMasterClassName((Type)cls);
            dict[MasterClass] = GetDictionaryArray((Type)cls);
        }

        // The flag is cleared only after the file write returns, so if the write throws, modified
        // stays set and a later Save tries again.
        byte[] raw = MsgPackUtil.Pack(dict);
        System.IO.File.WriteAllBytes(path, raw);
		
		modified = false;
    }

    /// <summary>
    /// Read or unpack failures are logged and leave both the table and the flag untouched. A file
    /// with no FormatVersion loads nothing but still clears modified.
    /// </summary>
    static public void Load(String path)
    {
        byte[] raw;
        Hashtable dict;
        try
        {
            raw = System.IO.File.ReadAllBytes(path);
            dict = MsgPackUtil.Unpack(raw);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("Load Error! " + e.Message);
            return;
        }
        if (dict != null && dict.ContainsKey(FormatVersionKey))
        {
            FormatVersion = Convert.ToInt32(dict[FormatVersionKey]);
            String MasterClass;
			foreach (object cls in MASTER_DATA_CLASSES)		
			{
				MasterClass=GetMasterClassName((Type)cls);
                // Records are merged into the current table rather than replacing it, and null
                // means nothing is deleted. SetMasters sets modified, which the final assignment
                // clears again.
                SetMasters((Type)cls, GetDictionaryArray(dict, MasterClass), null);
            }
        }
		modified = false;
    }
}
