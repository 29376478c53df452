/*
 * Persistent player settings held as a lazily created singleton. The first access creates the
 * instance and loads it from a MessagePack file, falling back to defaults when the file is missing
 * or its version differs, and Save writes every field back. The class also validates birthdays,
 * computes an age from the purchase birthday, and tracks monthly purchase spending against the
 * server clock.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;

[Serializable]
public class Config : JsonBase {

	/// <summary>
	/// 設定ファイルのバージョン
	/// </summary>
	public	const	string		CONFIG_VERSION		= "20131129";

	/// <summary>
	/// バージョン
	/// </summary>
	public	string	version;

	/*
	 * サウンド
	 */
	public	bool	sound;
	public	float	voice_volume;
	public	float	se_volume;
	public	float	bgm_volume;
		
	/*
	 * バースデー
	 */
	public	int		birthday_mm;
	public	int		birthday_dd;

	/*
	 * 課金誕生日
	 */
	public int		purchase_birthday_yyyy;
	public int		purchase_birthday_mm;
	public int		purchase_birthday_dd;
	
	/*
	 *　最終選択インデックス
	 */
	public	int		currentHeroinID;

	/*
	 * 課金状態
	 */
	public bool		isPurchased;		// 課金したかどうかを見ます
	public string	lastPurchaseDate;	// 課金した最後の日付を見ます
	/// <summary>
	/// Spending within the current month; PurchaseUpdate clears it when a purchase falls in a later
	/// month than lastPurchaseDate.
	/// </summary>
	public int		useMoney;			// 使った金額を記録してます
	
	public bool		usePolicyView;		// ポリシーの同意確認画面を表示してるか
	
    /// <summary>
    /// ユーザーID
    /// </summary>
    public int      player_id;

    /// <summary>
    /// デバイスID
    /// </summary>
    public string   device_id;

	// リアルタイムマスター情報
	[NonSerialized]
	static	private	Config _instance = null;
	public static Config instance
	{
		get{ return GetInstance(); }
	}
	/// <summary>
	/// The instance is stored before Load runs, so Load's own uses of Config.instance reach this
	/// object instead of creating another.
	/// </summary>
	public static Config GetInstance()
	{
		if( _instance == null )
		{
			_instance = new Config();
			Load();
		}
		return _instance;
	}
	
	public Config()
	{
	}

	static public string GetFileName()
	{
		// The second-to-last segment of the persistent data path is used as the folder name; for
		// example, "/a/b/pkg/files" gives "pkg", and the file goes under /data/data/pkg/files.
		string buf = Application.persistentDataPath;
		string[] packages = buf.Split(new char[]{ '/' });
		string basename = packages[ packages.Length - 2 ];
		string foo = "/data/data/" + basename + "/files" + "/Config.bytes";
		return foo;
	}

	static public void	Save()
	{
		Debug.Log("Config.Save() {" + Config.instance.ToJson() + "}");

		// 保存
		Hashtable hash = Config.GetInstance().ToHashtable();
		// The instance is turned into a hashtable and packed with MessagePack, and the result
		// overwrites any earlier file.
		byte[] result = MsgPackUtil.Pack( hash );
		
		File.WriteAllBytes( GetFileName(), result );
	}

	static public void	Load()
	{
		string path = GetFileName();
		if( File.Exists(path) )
		{
			// 読み込み
			byte[] buf = File.ReadAllBytes( path );
			Hashtable ht = MsgPackUtil.Unpack( buf );
			// If unpacking yields null, the fields keep whatever they held, which on first
			// creation are the C# defaults rather than SetDefault's values.
			if( ht != null )
			{
				Hashtable data = ht;
				Config.instance.BuildFromJsonHash( data );

				Debug.Log("Config.Load() {" + Config.instance.ToJson() + "}");
				
				// バージョンチェック
				if( Config.instance.version != Config.CONFIG_VERSION ) {
					// 古い場合はデフォルト値に戻す
					Config.instance.SetDefault();
				}
			}
		}
		else
		{
			Config.instance.SetDefault();
		}
	}
	
	/// <summary>
	/// デフォルト値
	/// </summary>
	public void	SetDefault()
	{
		version = CONFIG_VERSION;

		sound = true;
		voice_volume = 1.0f;
		se_volume = 1.0f;
		bgm_volume = 1.0f;
		
		birthday_mm = 0;
		birthday_dd = 0;
		
		purchase_birthday_yyyy = 0;
		purchase_birthday_mm = 0;
		purchase_birthday_dd = 0;
		
		currentHeroinID = 1;
		
		isPurchased = false;
		lastPurchaseDate = null;
		useMoney = 0;
		
		usePolicyView = false;
		
		player_id = 0;
		device_id = null;
		
		Debug.Log("Config.SetDefault() {" + Config.instance.ToJson() + "}");
	
	}
	
	
	// 誕生日AGE
	static public bool	IsDate( int y, int m, int d )
	{
		// Years below 1868 are rejected. Otherwise the date is formatted as year/month/day,
		// parsed, and must not be later than the server's current time.
		if( y < 1868 ) return false;
		System.DateTime t;
		return ( System.DateTime.TryParse( string.Format("{0:d4}/{1:d2}/{2:d2}", y, m, d), out t ) && t <= DateUtil.DateTimeFromServerNow );
	}
	
	static public bool	IsDate( int m, int d )
	{
		// Year 2000 is a leap year, so a month and day such as 2/29 passes, while 13/1 fails to
		// parse.
		return IsDate( 2000, m, d );
	}
	
	// 購入AGE
	public int	GetPurchaseAge()
	{
		if( IsDate( purchase_birthday_yyyy, purchase_birthday_mm, purchase_birthday_dd ) )
		{
			System.DateTime today = DateUtil.DateTimeFromServerNow;
			// Age counts from the first day of the month after the birth month: a birthday on 20
			// May becomes 1 June, so the age goes up on 1 June rather than on 20 May. An invalid
			// stored birthday gives 0.
			System.DateTime birth = new System.DateTime( purchase_birthday_yyyy, purchase_birthday_mm, 1 );
			birth = birth.AddMonths( 1 );
			int age = today.Year - birth.Year;
			if( today.Month < birth.Month ||
				today.Month == birth.Month && today.Day < birth.Day ) age--;
			return age;
		}
		return 0;
	}
	public bool	IsLastPurchaseChangeMonth()
	{
		// True when the last purchase fell in an earlier month than today; lastPurchaseDate is
		// parsed with DateTime.MinValue passed as the fallback.
		System.DateTime today = DateUtil.DateTimeFromServerNow;
		System.DateTime last_buy = DateUtil.Parse( lastPurchaseDate, System.DateTime.MinValue );
		return last_buy.Year < today.Year || 
				last_buy.Year == today.Year && last_buy.Month < today.Month;
	}
	public void	PurchaseUpdate( string product_id )
	{
		int	price = 0;
		// The price stays 0 when the product isn't found. If the month has changed, the monthly
		// total is cleared before the price is added, and then everything is saved.
		PLPurchaseProduct product = NisekoiPurchase.Instance.GetProductDetail( product_id );
		if( product != null ) price = NisekoiPurchase.ParsePrice( product );
		
		if( IsLastPurchaseChangeMonth() ) useMoney = 0;
		
		System.DateTime today = DateUtil.DateTimeFromServerNow;
		
		isPurchased = true;
		lastPurchaseDate = today.ToString();
		useMoney += price;
		
		Config.Save();
	}
}
