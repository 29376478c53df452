/*
 * Named string keys for dialog titles, gathered in one class so callers refer to a field rather
 * than repeating the literal. Each field is a public static string whose value ends in "tittle".
 * Nothing here turns a key into display text; that happens wherever the key is passed.
 */
using System;
using Boo.Lang;
using Boo.Lang.Runtime;

[System.Serializable()]
public class DialogTitle {

	public DialogTitle() {
	}

	/// <summary>
	/// These fields are static and not readonly, so assigning to one changes the key for every
	/// later reader in the process.
	/// </summary>
	[System.NonSerialized]
	public static string Maintenance = "3_1_3_tittle";
	
	[System.NonSerialized]	
	public static string Announce = "3_1_4_tittle";

	[System.NonSerialized]	
	public static string LoginBonus = "3_1_5_tittle";

	[System.NonSerialized]	
	public static string HappyBirthday = "3_1_7_tittle";

	[System.NonSerialized]	
	public static string ItemAdd = "3_1_9_tittle";

	[System.NonSerialized]	
	public static string FureaiPower = "3_3_3_tittle";

	[System.NonSerialized]	
	public static string Present = "3_3_6_tittle";

	[System.NonSerialized]	
	public static string LevelUp = "3_3_9_tittle";

	[System.NonSerialized]	
	public static string Caution = "3_4_2_tittle";

	[System.NonSerialized]	
	public static string ActionPower = "3_4_3_tittle";

	[System.NonSerialized]	
	public static string ActionTicket = "3_4_8_tittle";

	[System.NonSerialized]	
	public static string CostumeChange = "3_5_2_tittle";

	[System.NonSerialized]	
	public static string CostumeGet = "3_5_5_tittle";

	[System.NonSerialized]	
	public static string VoiceList = "3_5_11_tittle";
	
	[System.NonSerialized]	
	public static string CostumeData = "3_5_12_2_tittle";

	[System.NonSerialized]	
	public static string Item = "3_6_3_tittle";

	[System.NonSerialized]	
	public static string AgeCheck = "3_6_5_tittle";

	[System.NonSerialized]	
	public static string TicketPack = "3_7_2_tittle";
	
	[System.NonSerialized]	
	public static string TicketMix = "3_7_6_tittle";
	
	[System.NonSerialized]	
	public static string TicketPackBuy = "3_7_10_tittle";

	[System.NonSerialized]	
	public static string Ranking = "3_8_2_tittle";

	[System.NonSerialized]	
	public static string Option = "3_8_4_tittle";

	[System.NonSerialized]	
	public static string License = "3_8_9_tittle";

	[System.NonSerialized]	
	public static string Credit = "3_8_10_tittle";

	/// <summary>
	/// Unlike the numbered keys above, these last three follow a descriptive naming pattern. Their
	/// values must still match whatever lookup consumes them.
	/// </summary>
	[System.NonSerialized]	
	public static string ActionTicketGet = "dialog_tittle_cardget";

	[System.NonSerialized]	
	public static string TicketMixFinish = "dialog_tittle_cardmix";

	[System.NonSerialized]	
	public static string Error = "error_tittle";
}
