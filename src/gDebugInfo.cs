/*
 * Writes a line of debug text to a label every frame. A non-null static message overrides
 * everything else. Otherwise the text is built from Player's current_heroin: friendship value,
 * fureai count, a rate and the last fureai date. The rate is found by matching the
 * HeroinMoodMaster entry for the heroine's master id and mood, then indexing rate0 to rate9 by how
 * far the next count is past start_count. The static helpers find, create, show and hide the
 * gadget by scene name, as the other gadgets do.
 */
using System;
using UnityEngine;

/// <summary>
/// Debug用のゲージ.
/// </summary>
[Serializable]
public class gDebugInfo : GadgetBase
{
	/// <summary>
	/// ゲージの名前.
	/// </summary>
	[NonSerialized] public const string GADGET_SCENE_NAME = "g_debug_info";

    public UILabel _label;

	/// <summary>
	/// Static, so it is shared by every instance. While it is non-null, UpdateMain shows it and
	/// skips the computation. Assigning null brings back the computed text.
	/// </summary>
	[NonSerialized] public static string message = null;

	//----------------------------------------------------------------------  static functions

	// ゲージ表示.
	public static void ShowGadget( )
	{
		var gadget = gDebugInfo.GetInstance();
		if( gadget == null ) 
		{
			GadgetManager.GetInstance().CreateGadget( GADGET_SCENE_NAME, (g) => g.Show() );
		}
		else
		{
			gadget.Show();
		}
	}
	public static void ShowGadget( System.Action<gDebugInfo> initcb ) 
	{
		var gadget = gDebugInfo.GetInstance();
		if( gadget == null ) 
		{
			GadgetManager.GetInstance().CreateGadget( GADGET_SCENE_NAME, ( g ) => { initcb( g as gDebugInfo); g.Show(); });
		} 
		else
		{
			initcb( gadget as gDebugInfo );
			gadget.Show();
		}
	}

	public static void HideGadget( bool destroy ) 
	{
		var gadget = gDebugInfo.GetInstance();
		if( gadget != null ) gadget.Hide( destroy );
	}
	public static void HideGadget() 
	{
		gDebugInfo.HideGadget( false );
	}

	// ゲージを取得する.
	public static new gDebugInfo GetInstance()
	{
		return GadgetManager.GetInstance().GetGadgetObject( GADGET_SCENE_NAME ) as gDebugInfo;
	}

	// ゲージの生存確認.
	public static new bool IsValidGadget 
	{
		get
		{
			return GadgetManager.GetInstance().IsValidGadget( GADGET_SCENE_NAME );
		}
	}

	// ゲージが生存していて表示されているか確認する.
	public static bool IsShowStableGadget 
	{
		get 
		{
			var gadget = gDebugInfo.GetInstance(); 
			return ( 
				( gadget != null ) && 
				( gadget.IsStable == true ) && 
				( gadget.IsShow == true ) );
		}
	}

	//----------------------------------------------------------------------  awake/destroy functions

	// ゲージ名を返す.
	public override string GetGadgetName()
	{
		return GADGET_SCENE_NAME;
	}

	//-------------------------

	protected override void AwakeGadget()
	{
        // The check only logs a warning. UpdateMain still writes to _label every frame.
        if ( this._label == null )
        { 
            Debug.LogWarning("Empty label.");
        }
	}

	// 更新.
	public override void UpdateMain()
	{
        if ( message != null)
        {
			_label.text = message;
			return;
        }

		// With no current heroine, nmsg stays empty and the label is cleared.
		var heroin = Player.GetInstance().current_heroin;

		var nmsg = string.Empty;
		var date = "null";

		if ( heroin != null )
		{
			var fv = heroin.friendship_value;
			// fc is the next count (count + 1), used only for the rate lookup. The text shows the
			// raw fureai_count.
			var fc = heroin.fureai_count+1;

			var mood = heroin.mood_type;
			HeroinMoodMaster hmm = null;
			// The callback returns false on the first entry whose heroine master id and mood type
			// both match, and true for every other entry.
			MasterData.EachMasters<HeroinMoodMaster>(v => {
				if ( (v.heroin_master_id == heroin.heroin_master_id) && 
					 (v.mood_type == mood ) ) {
						 hmm = v; 
						 return false;
				} else {
					return true;
				}
			});

			var fr = 0;
			var diff = 0;
			// Example: start_count 3 and fureai_count 4 give fc 5 and diff 2, which selects rate2.
			// If fc is below start_count, FR stays 0. A diff above 9 throws MatchError.
			if ( fc >= hmm.start_count )
			{
				diff = fc - hmm.start_count;
				switch( diff )
				{
					case 0: fr = hmm.rate0; break;
					case 1: fr = hmm.rate1; break;
					case 2: fr = hmm.rate2; break;
					case 3: fr = hmm.rate3; break;
					case 4: fr = hmm.rate4; break;
					case 5: fr = hmm.rate5; break;
					case 6: fr = hmm.rate6; break;
					case 7: fr = hmm.rate7; break;
					case 8: fr = hmm.rate8; break;
					case 9: fr = hmm.rate9; break;
					default: throw new Boo.Lang.PatternMatching.MatchError( "`idx` failed to match `" + diff + "`" );
				}
			}
			if ( heroin.last_fureai_date != null )
			{
				// "dd HH:mm:ss" shows the day of the month and the time. With no date recorded, FT
				// prints the text null.
				var date2 = DateUtil.Parse( heroin.last_fureai_date , DateTime.MinValue);
				date = date2.ToString("dd HH:mm:ss");
			}

			nmsg = string.Format( "FV={0}, FC={1}, FR={2}%, FT={3}", fv, heroin.fureai_count, fr, date );
		}

		_label.text = nmsg;
	}
}
