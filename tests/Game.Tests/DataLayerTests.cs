/*
 * Tests the data layer that the game's master tables and player records rest on: JSON building
 * with required and optional keys, CSV parsing and loading from resources into typed masters, and
 * date parsing with the shift to server time. Each test notes the engine log length before it acts
 * and reads only the lines written since then, so output from earlier tests never counts. The user
 * record swapped in for the server-time check is put back in a finally block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// The rules the JSON and CSV layers rest on.
	public class DataLayerTests
	{
		/// <summary>
		/// Returns the log lines written after the given count. When start is taken from
		/// Engine.Log.Count just before an action, the result holds only that action's output.
		/// </summary>
		static List<string> LogSince(int start)
		{
			return Engine.Log.Skip(start).ToList();
		}

		[Fact]
		public void MissingRequiredKeysWarnAndOptionalOnesDoNot()
		{
			int start = Engine.Log.Count;
			// An empty object still builds an instance. All the missing keys are reported together
			// in a single warning line, not one line per key.
			HeroinVoiceData voice = JsonUtil.BuildFromString<HeroinVoiceData>("{}");
			Assert.NotNull(voice);
			// Assert.Single requires exactly one warning line and returns it. The checks after it
			// read which keys it names: the two required ones, but not getdate, which is therefore
			// treated as optional.
			string warning = Assert.Single(LogSince(start), l => l.StartsWith("[warning]"));
			Assert.Contains("heroin_voice_master_id", warning);
			Assert.Contains("playnum", warning);
			Assert.DoesNotContain("getdate", warning);

			start = Engine.Log.Count;
			// For this update type, absent keys warn about nothing. The two keys given are read,
			// the negative value included, the absent lv stays null, and the log gets no new line
			// at all.
			HeroinDataUpdate update = JsonUtil.BuildFromString<HeroinDataUpdate>("{\"friendship_value\":7, \"fureai_value\":-1}");
			Assert.Equal(7, update.friendship_value);
			Assert.Equal(-1, update.fureai_value);
			Assert.Null(update.lv);
			Assert.Empty(LogSince(start));

			// Truncated JSON and a top-level array both give null rather than an instance.
			Assert.Null(JsonUtil.BuildFromString<HeroinDataUpdate>("{\"lv\":"));
			Assert.Null(JsonUtil.BuildFromString<HeroinDataUpdate>("[1,2]"));
		}

		[Fact]
		public void CsvMasterIsLoadedThroughTheMapper()
		{
			// Rows come back as hashtables keyed by the header line, with every cell as a string,
			// so the id compares to "1" rather than to 1.
			Hashtable[] rows = CsvUtil.LoadFromResource("dummy/heroin_master");
			Assert.Equal(2, rows.Length);
			Assert.Equal("1", rows[0]["heroin_master_id"]);
			// SetMasters maps the raw rows onto typed masters, and FindMaster looks one up by its
			// id. The string date fields pass through unchanged, and this start-and-end pair
			// counts as inside now.
			MasterData.SetMasters<HeroinMaster>(rows, null);
			HeroinMaster heroine = MasterData.FindMaster<HeroinMaster>(2);
			Assert.Equal("heroine2", heroine.fullname);
			Assert.Equal("2013-01-01 00:00:00", heroine.opendate);
			Assert.True(DateUtil.IsDateInsideNow(heroine.opendate, heroine.enddate));

			// Both CRLF and a bare LF end a row. A quoted cell keeps its comma and turns each
			// doubled quote into one, the blank line gives no row, and an empty trailing cell
			// leaves its key out of that row's table.
			Hashtable[] quoted = CsvUtil.Parse("a,b\r\n1,\"x, \"\"y\"\"\"\n\n2,\n");
			Assert.Equal(2, quoted.Length);
			Assert.Equal("x, \"y\"", quoted[0]["b"]);
			Assert.False(quoted[1].ContainsKey("b"));
			// A resource that does not exist yields an empty array, not null.
			Assert.Empty(CsvUtil.LoadFromResource("dummy/no_such_table"));
		}

		[Fact]
		public void EveryDummyMasterBuildsWithoutWarnings()
		{
			// Pairs each resource name under dummy/ with the master type it loads into. The
			// non-generic SetMasters takes that type at run time.
			var tables = new Dictionary<string, Type> {
				{ "heroin_master", typeof(HeroinMaster) }, { "heroin_level_master", typeof(HeroinLevelMaster) },
				{ "heroin_costume_master", typeof(HeroinCostumeMaster) }, { "heroin_item_condition_master", typeof(HeroinItemConditionMaster) },
				{ "heroin_voice_master", typeof(HeroinVoiceMaster) }, { "heroin_mood_master", typeof(HeroinMoodMaster) },
				{ "item_master", typeof(ItemMaster) }, { "ticket_master", typeof(TicketMaster) }, { "album_master", typeof(AlbumMaster) },
				{ "ticket_pack_master", typeof(TicketPackMaster) }, { "shop_master", typeof(ShopMaster) },
				{ "loginbonus_master", typeof(LoginBonusMaster) },
			};
			int start = Engine.Log.Count;
			foreach (KeyValuePair<string, Type> t in tables)
			{
				Hashtable[] rows = CsvUtil.LoadFromResource("dummy/" + t.Key);
				Assert.NotEmpty(rows);
				MasterData.SetMasters(t.Value, rows, null);
			}
			// The log is checked once, after every table has loaded, so a warning or error from
			// any one table fails the test.
			Assert.DoesNotContain(LogSince(start), l => l.StartsWith("[warning]") || l.StartsWith("[error]"));
			// Ticket ids 1-10, 21-30 and 41-50, plus 13 and 57, must all be found after the load.
			foreach (int id in Enumerable.Range(1, 10).Concat(Enumerable.Range(21, 10)).Concat(Enumerable.Range(41, 10)).Concat(new[] { 13, 57 }))
			{
				Assert.NotNull(MasterData.FindMaster<TicketMaster>(id));
			}
			// Spot checks that particular fields were mapped: a boolean flag, a level looked up by
			// heroine and level, a voice id, and the product ids of both pack tables.
			Assert.True(MasterData.GetMasters<ItemMaster>().Single(m => m.item_master_id == 8).available_flag);
			Assert.NotNull(HeroinLevelMaster.GetFromHeroinIdAndLv(2, 6));
			Assert.NotNull(MasterData.FindMaster<HeroinVoiceMaster>(505));
			Assert.Equal("ticket_pack_001", MasterData.GetMaster<TicketPackMaster>(1).product_id);
			Assert.Equal("item_pack_001", MasterData.GetMaster<ShopMaster>(1).product_id);
		}

		[Fact]
		public void DatesAreReadInTheGameFormatsAndShiftedToServerTime()
		{
			var local = new DateTime(2014, 1, 2, 3, 4, 5);
			// Accepts the compact digit form and the dashed form. The current culture's default
			// ToString form and a form carrying the zone offset both read back to the same local
			// time.
			Assert.Equal(new DateTime(2013, 11, 29, 12, 34, 56), DateUtil.Parse("20131129123456"));
			Assert.Equal(local, DateUtil.Parse("2014-01-02 03:04:05"));
			Assert.Equal(local, DateUtil.Parse(local.ToString()));
			Assert.Equal(local, DateUtil.Parse(local.ToString("yyyy-MM-dd HH:mm:ss zzz")));
			// An unreadable string gives the fallback passed in, and null gives DateTime.MinValue.
			Assert.Equal(local, DateUtil.Parse("garbage", local));
			Assert.Equal(DateTime.MinValue, DateUtil.Parse(null));
			// A null or empty bound counts as open, so a null start with an empty end lies inside
			// now. A start far in the future, or an end in the past, does not.
			Assert.True(DateUtil.IsDateInsideNow(null, ""));
			Assert.False(DateUtil.IsDateInsideNow("2099-01-01 00:00:00", null));
			Assert.False(DateUtil.IsDateInsideNow(null, "2000-01-01 00:00:00"));

			// The stored user record is kept so the finally block can put it back. If there was
			// none, the test's record is removed instead, leaving later tests unaffected.
			UserData saved = PlayerData.GetData<UserData>();
			try
			{
				var user = new UserData();
				user.request_time = DateTime.Now;
				// The server clock is set one hour ahead of the request time, so the server-now
				// value must lie about sixty minutes ahead of the local clock. One minute of slack
				// either way covers the time the test takes.
				user.server_time = user.request_time.AddHours(1);
				PlayerData.SetData<UserData>(user);
				double gap = (DateUtil.DateTimeFromServerNow - DateTime.Now).TotalMinutes;
				Assert.InRange(gap, 59.0, 61.0);
			}
			finally
			{
				if (saved != null) PlayerData.SetData<UserData>(saved);
				else PlayerData.RemoveData<UserData>(0);
			}
		}
	}
}
