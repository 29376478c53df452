using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// The rules the JSON, CSV and MessagePack layers rest on.
	public class DataLayerTests
	{
		public enum Kind { None, One, Two }

		public class Item : JsonBase
		{
			public int val;
		}

		public class Sample : JsonBase
		{
			public int i;
			public int cut;
			public long big;
			public uint u;
			public float f;
			public double d;
			public bool b0;
			public bool b1;
			public bool bt;
			public int? none = 3;
			public int? some;
			public DateTime when;
			public string s;
			public int[] arr;
			public Item[] items;
			public List<Item> list;
			public Kind kind;
		}

		static List<string> LogSince(int start)
		{
			return Engine.Log.Skip(start).ToList();
		}

		[Fact]
		public void NumbersAndTextAreConvertedLeniently()
		{
			var hash = new Hashtable {
				{ "i", "12" }, { "cut", 1000.1f }, { "big", 5000000000L }, { "u", 7 }, { "f", "0.5" }, { "d", 3 },
				{ "b0", 0 }, { "b1", "1" }, { "bt", "true" }, { "none", null }, { "some", "4" },
				{ "when", "2013-11-29 12:34:56" }, { "s", 12 }, { "arr", new ArrayList { 1, "2", 3.0 } },
				{ "items", new object[] { new Hashtable { { "val", 1 } } } },
				{ "list", new ArrayList { new Hashtable { { "val", "2" } } } }, { "kind", "2" },
			};
			Sample x = JsonUtil.Build<Sample>(hash);
			Assert.Equal(12, x.i);
			Assert.Equal(1000, x.cut);
			Assert.Equal(5000000000L, x.big);
			Assert.Equal(7u, x.u);
			Assert.Equal(0.5f, x.f);
			Assert.Equal(3.0, x.d);
			Assert.False(x.b0);
			Assert.True(x.b1);
			Assert.True(x.bt);
			Assert.Null(x.none);
			Assert.Equal(4, x.some);
			Assert.Equal(new DateTime(2013, 11, 29, 12, 34, 56), x.when);
			Assert.Equal("12", x.s);
			Assert.Equal(new[] { 1, 2, 3 }, x.arr);
			Assert.Equal(1, x.items[0].val);
			Assert.Equal(2, x.list[0].val);
			Assert.Equal(Kind.Two, x.kind);

			// Through JSON text: numbers come back as int/long/double, dates as text.
			Sample y = JsonUtil.BuildFromString<Sample>(x.ToJson());
			Assert.Equal(x.ToJson(), y.ToJson());
			Assert.Contains("\"when\":\"2013-11-29 12:34:56\"", x.ToJson());
		}

		[Fact]
		public void MissingRequiredKeysWarnAndOptionalOnesDoNot()
		{
			int start = Engine.Log.Count;
			HeroinVoiceData voice = JsonUtil.BuildFromString<HeroinVoiceData>("{}");
			Assert.NotNull(voice);
			string warning = Assert.Single(LogSince(start), l => l.StartsWith("[warning]"));
			Assert.Contains("heroin_voice_master_id", warning);
			Assert.Contains("playnum", warning);
			Assert.DoesNotContain("getdate", warning);

			start = Engine.Log.Count;
			HeroinDataUpdate update = JsonUtil.BuildFromString<HeroinDataUpdate>("{\"friendship_value\":7, \"fureai_value\":-1}");
			Assert.Equal(7, update.friendship_value);
			Assert.Equal(-1, update.fureai_value);
			Assert.Null(update.lv);
			Assert.Empty(LogSince(start));

			Assert.Null(JsonUtil.BuildFromString<HeroinDataUpdate>("{\"lv\":"));
			Assert.Null(JsonUtil.BuildFromString<HeroinDataUpdate>("[1,2]"));
		}

		[Fact]
		public void ExtensionAndStaticFormsAgree()
		{
			var user = new UserData();
			JsonBaseModule.BuildFromJsonHash(user, new Hashtable {
				{ "player_id", 5 }, { "device_id", "d" }, { "session_id", "abc" }, { "resource_version", "1.5" },
			});
			// Keys that are absent leave their fields as they are.
			user.BuildFromJsonHash(new Hashtable { { "device_id", "あ" } });
			Assert.Equal(5, user.player_id);
			Assert.Equal("あ", user.device_id);
			Assert.Equal(1.5, user.resource_version);

			Hashtable hash = user.ToHashtable();
			Assert.Equal("abc", hash["session_id"]);
			Assert.False(hash.ContainsKey("server_time"));
			Assert.Equal(hash.Count, JsonBaseModule.ToJsonHash(user).Count);
			Assert.Null(JsonBaseModule.ToHashtable(null));

			Assert.Equal(JsonBaseModule.ToJson(user), user.ToJson());
			Assert.Contains("\"device_id\":\"あ\"", user.ToJson());
			Assert.Contains("\"device_id\":\"\\u3042\"", JsonBaseModule.ToEscapedJson(user));
			Assert.Equal("abc", JsonUtil.BuildFromString<UserData>(user.ToEscapedJson()).ToHashtable()["session_id"]);

			// [JsonName("date")] on a DateTime field.
			var item = JsonUtil.BuildFromString<ItemData>("{\"item_data_id\":1,\"item_master_id\":2,\"status\":1,\"date\":\"20131129120000\"}");
			Assert.Equal(new DateTime(2013, 11, 29, 12, 0, 0), item.getdate);
			Assert.Equal("2013-11-29 12:00:00", item.ToHashtable()["date"]);
		}

		[Fact]
		public void CsvMasterIsLoadedThroughTheMapper()
		{
			Hashtable[] rows = CsvUtil.LoadFromResource("dummy/heroin_master");
			Assert.Equal(2, rows.Length);
			Assert.Equal("1", rows[0]["heroin_master_id"]);
			MasterData.SetMasters<HeroinMaster>(rows, null);
			HeroinMaster heroine = MasterData.FindMaster<HeroinMaster>(2);
			Assert.Equal("heroine2", heroine.fullname);
			Assert.Equal("2013-01-01 00:00:00", heroine.opendate);
			Assert.True(DateUtil.IsDateInsideNow(heroine.opendate, heroine.enddate));

			Hashtable[] quoted = CsvUtil.Parse("a,b\r\n1,\"x, \"\"y\"\"\"\n\n2,\n");
			Assert.Equal(2, quoted.Length);
			Assert.Equal("x, \"y\"", quoted[0]["b"]);
			Assert.False(quoted[1].ContainsKey("b"));
			Assert.Empty(CsvUtil.LoadFromResource("dummy/no_such_table"));
		}

		[Fact]
		public void EveryDummyMasterBuildsWithoutWarnings()
		{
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
			Assert.DoesNotContain(LogSince(start), l => l.StartsWith("[warning]") || l.StartsWith("[error]"));
			foreach (int id in Enumerable.Range(1, 10).Concat(Enumerable.Range(21, 10)).Concat(Enumerable.Range(41, 10)).Concat(new[] { 13, 57 }))
			{
				Assert.NotNull(MasterData.FindMaster<TicketMaster>(id));
			}
			Assert.True(MasterData.GetMasters<ItemMaster>().Single(m => m.item_master_id == 8).available_flag);
			Assert.NotNull(HeroinLevelMaster.GetFromHeroinIdAndLv(2, 6));
			Assert.NotNull(MasterData.FindMaster<HeroinVoiceMaster>(505));
			Assert.Equal("ticket_pack_001", MasterData.GetMaster<TicketPackMaster>(1).product_id);
			Assert.Equal("item_pack_001", MasterData.GetMaster<ShopMaster>(1).product_id);
		}

		[Fact]
		public void MsgPackRoundTripKeepsKeysAndTypes()
		{
			var hash = new Hashtable {
				{ "FormatVersion", 1 }, { 5, 1 }, { "f", 0.5f }, { "s", "文字" }, { "n", null }, { "b", true },
				{ "big", 5000000000L }, { "rows", new[] { new Hashtable { { "id", 1 } }, new Hashtable { { "id", 2 } } } },
			};
			Hashtable back = MsgPackUtil.Unpack(MsgPackUtil.Pack(hash));
			Assert.Equal(hash.Count, back.Count);
			Assert.True(back.ContainsKey(5));
			Assert.IsType<int>(back["FormatVersion"]);
			Assert.Equal(0.5f, back["f"]);
			Assert.Equal("文字", back["s"]);
			Assert.Null(back["n"]);
			Assert.Equal(true, back["b"]);
			Assert.Equal(5000000000L, back["big"]);
			object[] rows = Assert.IsType<object[]>(back["rows"]);
			Assert.Equal(2, ((Hashtable)rows[1])["id"]);
			Assert.Null(MsgPackUtil.Unpack(new byte[] { 0xc1, 0x00 }));
		}

		[Fact]
		public void DatesAreReadInTheGameFormatsAndShiftedToServerTime()
		{
			var local = new DateTime(2014, 1, 2, 3, 4, 5);
			Assert.Equal(new DateTime(2013, 11, 29, 12, 34, 56), DateUtil.Parse("20131129123456"));
			Assert.Equal(local, DateUtil.Parse("2014-01-02 03:04:05"));
			Assert.Equal(local, DateUtil.Parse(local.ToString()));
			Assert.Equal(local, DateUtil.Parse(local.ToString("yyyy-MM-dd HH:mm:ss zzz")));
			Assert.Equal(local, DateUtil.Parse("garbage", local));
			Assert.Equal(DateTime.MinValue, DateUtil.Parse(null));
			Assert.True(DateUtil.IsDateInsideNow(null, ""));
			Assert.False(DateUtil.IsDateInsideNow("2099-01-01 00:00:00", null));
			Assert.False(DateUtil.IsDateInsideNow(null, "2000-01-01 00:00:00"));

			UserData saved = PlayerData.GetData<UserData>();
			try
			{
				var user = new UserData();
				user.request_time = DateTime.Now;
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
