/*
 * Shows the voice album for one heroine and one album: a grid with one cell per matching voice,
 * each locked or playable depending on whether the player owns it, plus an obtained/total count.
 * Open stores the heroine and album ids through the init callback before Show. StartShow reads
 * those ids to filter the voice masters, sort them by sentence_no, and fill grid cells from
 * templates through VoiceAlbumCellObject.Init. StartHide stops any playing voice before the out
 * animation, and OnWindowClose hides with destroy set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class gVoiceAlbum : GadgetBase
{
	public const string GADGET_SCENE_NAME = "g_voice_album";
	private const string ANIMATION_OBJ_PATH = "voice_window/anchor/offset";
	private const string CLONE_CELL_NAME_FORMAT = "voice_cell_{0:D5}";
	private const string GRID_OBJ_PATH = "voice_window/anchor/offset/scroll_area/scroll_voice/grid";
	private const string COSTUME_LABEL_NAME = "label_num";
	private const string TEXT_LABEL_NAME = "label_num";
	private const string NUM_LABEL_FORMAT = "{0:D2}/{1:D2}";
	private const string VOICE_LABEL_NAME = "label_voice_name";
	private const string TOTAL_NUM_LABEL_PATH = "voice_window/anchor/offset/label_got_num";
	private const string TOTAL_NUM_LABEL_FORMAT = "獲得数 {0:D2}/{1:D2}";
	/// <summary>
	/// Both ids are set by Open or InitGadgetDummyScene before StartShow reads them; until then
	/// they hold 0.
	/// </summary>
	private int _heroin_master_id;
	private int _album_id;

	/// <summary>
	/// Cell templates handed, together with CLONE_CELL_NAME_FORMAT, to the UIUtil grid helpers.
	/// </summary>
	private static readonly string[] TEMPLATE_NAMES = { "voice_temp00", "voice_temp01" };

	public static void ShowGadget()
	{
		gVoiceAlbum instance = GetInstance();
		if (null == instance)
		{
			GadgetManager.GetInstance().CreateGadget(GADGET_SCENE_NAME, (GadgetBase gadget) => gadget.Show());
		}
		else
		{
			instance.Show();
		}
	}

	public static void ShowGadget(Action<gVoiceAlbum> initcb)
	{
		gVoiceAlbum instance = GetInstance();
		if (null == instance)
		{
			GadgetManager.GetInstance().CreateGadget(GADGET_SCENE_NAME, (GadgetBase gadget) =>
			{
				initcb(gadget as gVoiceAlbum);
				gadget.Show();
			});
		}
		else
		{
			initcb(instance);
			instance.Show();
		}
	}

	public static void HideGadget(bool destroy)
	{
		gVoiceAlbum instance = GetInstance();
		if (null != instance)
		{
			instance.Hide(destroy);
		}
	}

	public static void HideGadget()
	{
		HideGadget(false);
	}

	public static gVoiceAlbum GetInstance()
	{
		return GadgetManager.GetInstance().GetGadgetObject(GADGET_SCENE_NAME) as gVoiceAlbum;
	}

	public static bool IsValidGadget
	{
		get { return GadgetManager.GetInstance().IsValidGadget(GADGET_SCENE_NAME); }
	}

	public static bool IsShowStableGadget
	{
		get
		{
			gVoiceAlbum instance = GetInstance();
			if (null != instance)
			{
				if (instance.IsStable && instance.IsShow)
				{
					return true;
				}
			}
			return false;
		}
	}

	public override string GetGadgetName()
	{
		return GADGET_SCENE_NAME;
	}

	public static void Open(int heroin_master_id, int album_id)
	{
		// The callback runs before Show is called, so both ids are set by then.
		Action<gVoiceAlbum> initcb = gb =>
		{
			gb._heroin_master_id = heroin_master_id;
			gb._album_id = album_id;
		};
		ShowGadget(initcb);
	}

	private GameObject GetAnimationObject()
	{
		Transform t_in = gameObject.transform.Find(ANIMATION_OBJ_PATH);
		return t_in.gameObject;
	}

	public override void InitGadgetDummyScene()
	{
		// Fixed ids of 1 and 1 let the gadget open on its own, with StartShow started directly
		// instead of through Show.
		this._heroin_master_id = 1;
		this._album_id = 1;
		StartCoroutine(StartShow());
	}

	protected override IEnumerator StartShow()
	{
		Dictionary<int, BasicMasterData> voice_master = MasterData.GetMastersDictionary<HeroinVoiceMaster>();
		Dictionary<int, PlayerDataBase> voice_datas = Player.GetInstance().voices;
		AlbumMaster album_master = MasterData.GetMaster<AlbumMaster>(_album_id);
		Dictionary<int, VoiceAlbumCell> cell_dic = new Dictionary<int, VoiceAlbumCell>();

		List<HeroinVoiceMaster> ids = new List<HeroinVoiceMaster>();
		// total_voice_num counts obtained voices and total_voice_max counts matching ones; the
		// label shows 3 of 12 as 獲得数 03/12, and values above 99 print unpadded.
		int total_voice_num = 0;
		int total_voice_max = 0;
		foreach (KeyValuePair<int, BasicMasterData> row in voice_master)
		{
			HeroinVoiceMaster voice = row.Value as HeroinVoiceMaster;
			// A voice counts toward the total only if both heroine and album match. It counts as
			// obtained only if the player's voices contain its heroin_voice_master_id, and then
			// its data is attached so the cell unlocks.
			if (voice.heroin_master_id == _heroin_master_id && voice.album_id == _album_id)
			{
				total_voice_max++;

				VoiceAlbumCell cell = new VoiceAlbumCell();
				cell.voice = voice;
				cell.album = album_master;
				PlayerDataBase data = null;
				if (voice_datas.TryGetValue(voice.heroin_voice_master_id, out data))
				{
					total_voice_num++;
					cell.data = data as HeroinVoiceData;
				}
				// Add throws ArgumentException if two matching masters share a
				// heroin_voice_master_id.
				cell_dic.Add(voice.heroin_voice_master_id, cell);
				ids.Add(voice);
			}
		}

		// Sorts ascending by sentence_no, e.g. 3, 1, 2 become 1, 2, 3, so grid order follows the
		// displayed ids rather than dictionary order.
		ids.Sort((left, right) => left.sentence_no - right.sentence_no);

		Transform grid_obj_t = gameObject.transform.Find(GRID_OBJ_PATH);
		GameObject grid_obj = grid_obj_t.gameObject;

		UIUtil.RenameTemplates(grid_obj, TEMPLATE_NAMES, CLONE_CELL_NAME_FORMAT);

		// Counts the placed cells. It gives each cell its grid index, which sets the alternating
		// frame through Init, and afterwards tells HideOverGridCellObjects how many cells are in
		// use.
		int obj_idx = 0;
		foreach (HeroinVoiceMaster h in ids)
		{
			HeroinVoiceMaster voice = h;
			int id = voice.heroin_voice_master_id;
			VoiceAlbumCell tcell = null;
			if (!cell_dic.TryGetValue(id, out tcell))
			{
				continue;
			}

			int idx = obj_idx++;
			// Reuses or creates the cell object for this index from the templates, then adds
			// VoiceAlbumCellObject if the object lacks it.
			GameObject obj = UIUtil.GetGridCellObject(grid_obj, idx, TEMPLATE_NAMES, CLONE_CELL_NAME_FORMAT);
			VoiceAlbumCellObject push_data = obj.GetComponent<VoiceAlbumCellObject>();
			if (null == push_data)
			{
				obj.AddComponent<VoiceAlbumCellObject>();
				push_data = obj.GetComponent<VoiceAlbumCellObject>();
			}

			push_data.Init(tcell, idx);
			obj.SetActive(true);
		}

		// 総数表記
		UIUtil.SetLabelText(gameObject, TOTAL_NUM_LABEL_PATH, string.Format(TOTAL_NUM_LABEL_FORMAT, total_voice_num, total_voice_max));

		// 領域外のobjectを消す/表示させる
		UIUtil.HideOverGridCellObjects(grid_obj, obj_idx, CLONE_CELL_NAME_FORMAT);

		// リストの再計算
		UIUtil.DoRepositionGrid(grid_obj);

		// The in animation plays after the grid is filled and repositioned, on the same object
		// that StartHide animates out.
		yield return StartCoroutine(UIUtil.StartInAnimation(GetAnimationObject()));
	}

	protected override IEnumerator StartHide()
	{
		// The voice stops before the out animation, so playback started from a cell does not go on
		// after the window closes.
		NisekoiSoundDriver.Instance.StopVoice(500); // ボイス停止
		yield return StartCoroutine(UIUtil.StartOutAnimation(GetAnimationObject()));
	}

	public void OnWindowClose()
	{
		// true is the destroy argument, as in HideGadget(bool destroy).
		this.Hide(true);
	}
}
