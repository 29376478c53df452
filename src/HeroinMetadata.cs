// ヒロイン追加用のメタデータです
using System;
using System.Collections.Generic;
using Boo.Lang;

[Serializable]
public class HeroinMetadata
{	
	#region = Constant =====================================
    
    /// <summary>
    /// Init below fills the Heroins dictionary for ids 1 and 2 only; looking up any other value
    /// from this enum in Heroins finds no entry.
    /// </summary>
    [Serializable]
    public enum MASTER_IDS
    {
        HEROIN_1 = 1,
        HEROIN_2 = 2,
        HEROIN_3 = 3,
        HEROIN_4 = 4,
        HEROIN_5 = 5,
    }

	#endregion	// Constant
	#region = Variables ====================================
	// serialized 
	private int heroin_master_id;
	private int system_costume_master_id;
	private int common_costume_master_id;
	private string title_call_voice_label;
	private int system_birthday_voice_id;
	/// <summary>
	/// Indexed by the SystemVoiceType constants 0 to 6; each dictionary maps keys 1 to 4 to voice
	/// ids, filled row by row in Init.
	/// </summary>
	private Dictionary<int,int>[] system_voice_ids;
	private int dev_default_costume_master_id;
	private List navigation_normal_texts;
	private List navigation_ticket_texts;
	private List navigation_fureai_texts;
	private List loading_texts;
	// others
	[NonSerialized] private static Dictionary<int,HeroinMetadata> _heroins = null;

	#endregion	// Variables
	#region = Properties ====================================

	/// <summary>
	/// Built lazily: the first read runs Init, and later reads return the same dictionary until the
	/// process ends.
	/// </summary>
	static public Dictionary<int,HeroinMetadata> Heroins{
		get{
			if(_heroins == null) {
				Init();
			}
			return _heroins;
		}
	}
	
	public int HeroinMasterID{
		get{return heroin_master_id;}
		set{heroin_master_id = value;}
	}
	
	public int SystemCostumeMasterID{
		get{return system_costume_master_id;}
		set{system_costume_master_id = value;}
	}
	
	public int CommonCosutumeID{
		get{return common_costume_master_id;}
		set{common_costume_master_id = value;}
	}
	
	public string TitleCallVouce{
		get{return title_call_voice_label;}
		set{title_call_voice_label = value;}
	}

	/// <summary>
	/// For system birthday voice id (NOT NULL).
	/// </summary>	
	public int SystemBirthdayVoiceId{
		get{return system_birthday_voice_id;}
		set{system_birthday_voice_id = value;}
	}

	/// <summary>
	/// Array type for system type voice id.
	/// </summary>	
	public Dictionary<int,int>[] SystemVoiceIDs{
		get{return system_voice_ids;}
		set{system_voice_ids = value;}
	}

	/// <summary>
	/// Masterdb以外から取得するヒロイン情報(開発向け定義)
	/// </summary>	
	public int DevDefaultCostumeMasterID{
		get{return dev_default_costume_master_id;}		
		set{dev_default_costume_master_id = value;}
	}

	public List NavigationNormalTexts{
		get{return navigation_normal_texts;}
		set{navigation_normal_texts = value;}
	}
	public List NavigationTicketTexts{
		get{return navigation_ticket_texts;}
		set{navigation_ticket_texts = value;}
	}
	public List NavigationFureaiTexts{
		get{return navigation_fureai_texts;}
		set{navigation_fureai_texts = value;}
	}
	public List LoadingTexts{
		get{return loading_texts;}
		set{loading_texts = value;}
	}
	
	#endregion	// Properties
	#region = Public interfaces =============================
	#endregion	// Public interfaces
	#region = Private interfaces ============================
	
    /// <summary>
    /// Allocates SystemVoiceType.Count (7) empty slots, so every instance has a non-null array
    /// whose entries stay null until Init or a caller fills them.
    /// </summary>
    public HeroinMetadata() {
        system_voice_ids = new Dictionary<int, int>[SystemVoiceType.Count];
    }

	/// <summary>
	/// Replaces any existing cache with a new dictionary and fills two hard-coded heroines, keyed
	/// by their master ids 1 and 2.
	/// </summary>
	private static void Init(){
		_heroins = new Dictionary<int, HeroinMetadata>();

		var heroin = new HeroinMetadata();
		heroin.heroin_master_id = 1;
		heroin.system_costume_master_id = 1;
		heroin.common_costume_master_id = 2;
		heroin.dev_default_costume_master_id = 3;
		heroin.title_call_voice_label = "VA_000_01_00_00_00";
		heroin.system_birthday_voice_id = 2;
		
		// ボイスID指定
		//  0 マイメニュー
		//  1 アクション時
		//  2 アクション成功
		//  3 アクション失敗
		//  4 アクション成果がペケ
		//  5 体力なし
		//  6 プレゼント画面
		var c = new int[][]{
			new int[]{ 6,    3,        4,       5 },
			new int[]{10,    7,        8,       9 },
			new int[]{14,    11,       12,      13},
			new int[]{18,    15,       16,      17},
			new int[]{22,    19,       20,      21},
			new int[]{26,    23,       24,      25},
			new int[]{29,    28,       28,      27}
		};
		// Row i of the table fills slot i, and column j becomes key j + 1; for example, row 0
		// (MY_MENU) gives {1:6, 2:3, 3:4, 4:5}. The table needs at least SystemVoiceType.Count
		// rows, or c[i] goes out of range. In the last row, keys 2 and 3 both map to 28.
		for( int i = 0; i < SystemVoiceType.Count; i++ ) {
			var dict = new System.Collections.Generic.Dictionary<int, int>();
			dict[1] = c[i][0];
			dict[2] = c[i][1];
			dict[3] = c[i][2];
			dict[4] = c[i][3];
			heroin.system_voice_ids[i] = dict;
		}

		heroin.navigation_normal_texts = new List(new object[]{
			"な、なによ…。",
			"こらー！あんたが呼び出したんでしょうがー！！",
			"まさか…寝てんじゃないでしょうね！？",
			"私のことを放っておくなんて…イイ度胸してるじゃない！"
		}, true);
		heroin.navigation_fureai_texts = new List(new object[]{
			"こらー！せっかく付き合ってあげてるんだから、さっさと用件を言いなさい！"
		}, true);
		heroin.navigation_ticket_texts = new List(new object[]{
			"こらー！手伝うって言ったのはあんたなんだからね！さっさと選びなさーい！"
		}, true);
		heroin.loading_texts = new List(new object[]{
			"桐崎千棘。アメリカから来ました！成績優秀、スポーツ万能、スタイル抜群のスーパー女子高生！",
			"ゴメン…。もう少しだけ待ってて！お願い！"
		}, true);

		// Stored under HeroinMasterID, so a later entry with the same id would overwrite this one.
		_heroins[heroin.HeroinMasterID] = heroin;

		heroin = new HeroinMetadata();
		heroin.heroin_master_id = 2;
		heroin.system_costume_master_id = 33;
		heroin.common_costume_master_id = 34;
		heroin.dev_default_costume_master_id = 35;
		heroin.title_call_voice_label = "VB_000_01_00_00_00";
		heroin.system_birthday_voice_id = 478;
		
		// 小咲のボイスID指定
		//  0 マイメニュー
		//  1 アクション時
		//  2 アクション成功
		//  3 アクション失敗
		//  4 アクション成果がペケ
		//  5 体力なし
		//  6 プレゼント画面
		c = new int[][]{
			new int[]{482,  479,      480,     481},
			new int[]{486,  483,      484,     485},
			new int[]{490,  487,      488,     489},
			new int[]{494,  491,      492,     493},
			new int[]{498,  495,      496,     497},
			new int[]{502,  499,      500,     501},
			new int[]{505,  504,      504,     503}
		};
		// Same layout as the first heroine: row 6 (PRESENT) maps keys 2 and 3 both to 504.
		for(int i = 0; i < SystemVoiceType.Count; i++) {
			var dict = new System.Collections.Generic.Dictionary<int, int>();
			dict[1] = c[i][0];
			dict[2] = c[i][1];
			dict[3] = c[i][2];
			dict[4] = c[i][3];
			heroin.system_voice_ids[i] = dict;
		}

		heroin.navigation_normal_texts = new List(new object[]{
			"どうかしたの？",
			"呼ばれたと思ったんだけど…違ったかな？",
			"あれ？…もっもしかして、私ほったらかしにされてるの！？",
			"どうかしたの？…どこか調子悪いの？"
		}, true);
		heroin.navigation_fureai_texts = new List(new object[]{
			"えと…少しお話でもどうかな？"
		}, true);
		heroin.navigation_ticket_texts = new List(new object[]{
			"えと…なにをすればいいのか決めて欲しいな。"
		}, true);
		heroin.loading_texts = new List(new object[]{
			"えと…小野寺小咲です。ごくごく普通の高校生…かなぁ？家は和菓子屋で、たまにお手伝いしてます。",
			"ごめんなさい！もう少し待っててください！"
		}, true);

		// The second heroine is stored under id 2, next to the first under id 1.
		_heroins[heroin.HeroinMasterID] = heroin;
	}
	
	#endregion	// Private interfaces
}
