/*
 * One ticket record keyed by ticket_master_id, with rarity, heroine, main parameter and a rank for
 * each of the three parameters. Static helpers turn these codes into the text parts of sprite
 * names, and the instance properties pass the record's own fields through them. An unknown code
 * gives an empty part, so the name still formats but with a gap.
 */
using System;

[Serializable]
public class TicketMaster : BasicMasterData 
{
    public int	ticket_master_id;	        //(INTEGER)	管理ID
	public int	rarity;			            //(INTEGER)	レアリティ
	public int	heroin_type;				//(INTEGER)	対象ヒロイン
	public int	parameter_type;				//(INTEGER)	能力種別
	public int	move_rank;		            //(INTEGER)	運動値のランク
	public int	study_rank;		            //(INTEGER)	勉強値のランク
	public int	girls_rank;	                //(INTEGER)	女子力値のランク
	public TicketMaster() {}

    /// <summary>
    /// Looks the rank up in a fixed table; for example, rank C (3) gives 4 and S (6) gives 15. A
    /// rank outside 0 to 6 throws IndexOutOfRangeException.
    /// </summary>
    public static int RankToNum(int rank)
    {
        int[] v = { 0, 1, 2, 4, 6, 8, 15 };
        return v[rank];
    }

	public static String HeroinTypeToName(int _heroin_type)
	{
		if(_heroin_type == HeroinType.Chitoge)
		{
			return "chitoge";
		}
		else if(_heroin_type == HeroinType.Onodera)
		{
			return "onodera";
		}

		return string.Empty;
	}
	
	/// <summary>
	/// The number prefix runs opposite to the code values, so SR (5) gets 01 and N (1) gets 05.
	/// </summary>
	public static String RarityToName(int _rarity)
	{
		if(_rarity == Rarity.N)
		{
			return "05_n";
		}
		else if(_rarity == Rarity.HN)
		{
			return "04_hn";
		}
		else if(_rarity == Rarity.R)
		{
			return "03_r";
		}
		else if(_rarity == Rarity.HR)
		{
			return "02_hr";
		}
		else if(_rarity == Rarity.SR)
		{
			return "01_sr";
		}
		
		return string.Empty;
	}
    
	public static String ParameterTypeToName(int _parameter_type)
	{
		if(_parameter_type == ParameterType.Move)
		{
			return "undo";
		}
		else if(_parameter_type == ParameterType.Study)
		{
			return "benkyo";
		}
		else if(_parameter_type == ParameterType.Girls)
		{
			return "joshi";
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Reversed as well: S (6) gives 01 and None (0) gives 07.
	/// </summary>
	public static String ParameterRankToName(int _parameter_rank)
	{
		if(_parameter_rank == ParameterRank.None)
		{
			return "07";
		}
		else if(_parameter_rank == ParameterRank.E)
		{
			return "06";
		}
		else if(_parameter_rank == ParameterRank.D)
		{
			return "05";
		}
		else if(_parameter_rank == ParameterRank.C)
		{
			return "04";
		}
		else if(_parameter_rank == ParameterRank.B)
		{
			return "03";
		}
		else if(_parameter_rank == ParameterRank.A)
		{
			return "02";
		}
		else if(_parameter_rank == ParameterRank.S)
		{
			return "01";
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Example: rarity SR and heroine Onodera give onodera_01_sr; an unknown heroine gives _01_sr.
	/// </summary>
	public static String TicketSpriteName(int _rarity, int _heroin_type)
	{
		string heroin_name = HeroinTypeToName(_heroin_type);
		string rarity_name = RarityToName(_rarity);
        string format = "{0}_{1}";
		return string.Format(format, heroin_name, rarity_name);
	}

    public string ticketSpriteName
    {
        get{ return TicketMaster.TicketSpriteName(this.rarity, this.heroin_type); }
    }

	/// <summary>
	/// Example: Study with rank B gives st_benkyo_03.
	/// </summary>
	public static String RankSpriteName(int _parameter_type, int _parameter_rank)
	{
		string parameter_name = ParameterTypeToName(_parameter_type);
		string rank_name = ParameterRankToName(_parameter_rank);
        string format = "st_{0}_{1}";
		return string.Format(format, parameter_name, rank_name);
	}
	
    public string moveRankSpriteName
    {
        get { return TicketMaster.RankSpriteName(ParameterType.Move, this.move_rank); }
    }

    public string studyRankSpriteName
    {
        get { return TicketMaster.RankSpriteName(ParameterType.Study, this.study_rank); }
    }
	
    public string girlsRankSpriteName
    {
        get { return TicketMaster.RankSpriteName(ParameterType.Girls, this.girls_rank); }
    }

	public override int Primary(){return ticket_master_id;}		
}
