/*
 * Drives one cell of the voice album list. Each property setter stores its value and writes it
 * straight into a child object found by relative path, so setting a property is what updates the
 * display. Init fills every property from a VoiceAlbumCell and sets LockFlag first, because the
 * VoiceText setter reads that flag to choose between real and masked text. Unlocking points the
 * child voice button at this object's OnVoicePlay, which plays the voice label that Init stored.
 */
using UnityEngine;

public class VoiceAlbumCellObject : MonoBehaviour
{
	public const string VOICE_ID_FORMAT = "{0:D3}";
	public const string LOCK_BASE_PATH = "base/Sprite (voice_back_lock)";
	/// <summary>
	/// FrameType indexes this array, and only indices 0 and 1 exist, so any other value hides both
	/// backgrounds.
	/// </summary>
	public static readonly string[] LINE_BASE_PATHS = { "base/Sprite (voice_back_01)", "base/Sprite (voice_back_02)" };
	public const string ALBUM_LABEL_PATH = "label_a";
	public const string VOICE_LABEL_PATH = "label_b";
	public const string ID_LABEL_PATH = "label_id";
	public const string VOICE_BUTTON_PATH = "voice_btn";
	/// <summary>
	/// MoodType indexes this array, so a mood value must lie in 0..4; mood 0 shows voice_icon_05,
	/// not voice_icon_01.
	/// </summary>
	public static readonly string[] ICON_PATHS = { "icon/voice_icon_05", "icon/voice_icon_01", "icon/voice_icon_02", "icon/voice_icon_03", "icon/voice_icon_04" };

	private int _voice_id;
	public int VoiceId
	{
		get { return _voice_id; }
		set
		{
			_voice_id = value;
			GameObject icon = GetObject(ID_LABEL_PATH);
			// D3 pads to three digits, e.g. 7 becomes "007", while 1234 stays "1234".
			icon.GetComponent<UILabel>().text = string.Format(VOICE_ID_FORMAT, _voice_id);
		}
	}

	public const string VOICE_TEXT_UNLOCK_CHAR = "？";
	private string _voice_text = string.Empty;
	public string VoiceText
	{
		get { return _voice_text; }
		set
		{
			_voice_text = value;
			GameObject val_obj = GetObject(VOICE_LABEL_PATH);
			// A locked cell hides the text but keeps its length, with one full-width ？ per
			// character, e.g. a 5-character line shows as ？？？？？. Because this check reads
			// LockFlag, LockFlag must be set before VoiceText.
			if (!LockFlag)
			{
				val_obj.GetComponent<UILabel>().text = _voice_text;
				return;
			}

			string val = string.Empty;
			int val_length = _voice_text.Length;
			for (int i = 0; i < val_length; i++)
			{
				val += VOICE_TEXT_UNLOCK_CHAR;
			}
			val_obj.GetComponent<UILabel>().text = val;
		}
	}

	private string _album_text = string.Empty;
	public string AlbumText
	{
		get { return _album_text; }
		set
		{
			_album_text = value;
			GameObject icon = GetObject(ALBUM_LABEL_PATH);
			icon.GetComponent<UILabel>().text = _album_text;
		}
	}

	private int _mood_type;
	public int MoodType
	{
		get { return _mood_type; }
		set
		{
			// Every icon is hidden first so that exactly one ends up visible; a value outside 0..4
			// throws IndexOutOfRangeException after all icons are already hidden.
			_mood_type = value;
			// 非表示
			for (int i = 0; i < ICON_PATHS.Length; i++)
			{
				GameObject hidden = GetObject(ICON_PATHS[i]);
				hidden.SetActive(false);
			}

			// 表示
			GameObject icon = GetObject(ICON_PATHS[_mood_type]);
			icon.SetActive(true);
		}
	}

	public int FrameType
	{
		set
		{
			for (int i = 0; i < LINE_BASE_PATHS.Length; i++)
			{
				GameObject icon = GetObject(LINE_BASE_PATHS[i]);
				// Only the background whose index equals value stays active. Init passes frame_idx
				// % 2, so rows 0, 1 and 2 get backgrounds 01, 02 and 01.
				if (i == value)
				{
					icon.SetActive(true);
				}
				else
				{
					icon.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Starts true, so VoiceText masks its text until LockFlag is set to false.
	/// </summary>
	private bool _lock_flag = true;
	public bool LockFlag
	{
		get { return _lock_flag; }
		set
		{
			_lock_flag = value;
			GameObject baseObject = GetObject(LOCK_BASE_PATH);
			GameObject voiceLabelObject = GetObject(VOICE_LABEL_PATH);
			// The label text written here is replaced when Init sets VoiceText next, and that
			// setter applies masking according to this flag.
			if (_lock_flag)
			{
				SetVoiceButtonActive(false);
				baseObject.SetActive(true);
				voiceLabelObject.GetComponent<UILabel>().text = VoiceText;
			}
			else
			{
				SetVoiceButtonActive(true);
				baseObject.SetActive(false);
				voiceLabelObject.GetComponent<UILabel>().text = string.Empty;
			}
		}
	}

	/// <summary>
	/// Each path must exist under this object: Find returns null for a missing child, and the
	/// .gameObject access then throws NullReferenceException.
	/// </summary>
	private GameObject GetObject(string path)
	{
		Transform t_in = gameObject.transform.Find(path);
		return t_in.gameObject;
	}

	private void SetVoiceButtonActive(bool flag)
	{
		GameObject voiceBtn = GetObject(VOICE_BUTTON_PATH);
		BoxCollider boxCollider = voiceBtn.GetComponent<BoxCollider>();
		UIButtonMessage buttonMessage = voiceBtn.GetComponent<UIButtonMessage>();
		// Makes sure the button has a UIButtonMessage, adding one when absent, so the target and
		// function set below have a component to go on.
		if (buttonMessage == null)
		{
			buttonMessage = voiceBtn.GetComponent<UIButtonMessage>();
			if (buttonMessage == null)
			{
				voiceBtn.AddComponent<UIButtonMessage>();
				buttonMessage = voiceBtn.GetComponent<UIButtonMessage>();
			}
		}

		// The collider ends in the state given by flag, so it is disabled while the cell is
		// locked.
		boxCollider.enabled = !flag;
		boxCollider.enabled = flag;

		// UIButtonMessage sends functionName to target, so a tap calls OnVoicePlay on this cell
		// object.
		buttonMessage.target = gameObject;
		buttonMessage.functionName = "OnVoicePlay";

		voiceBtn.SetActive(false);
		voiceBtn.SetActive(true);
	}

	/// <summary>
	/// cell.voice must be non-null. cell.data decides the lock, with null meaning locked. frame_idx
	/// is the cell's grid position, and only its parity is used.
	/// </summary>
	public void Init(VoiceAlbumCell cell, int frame_idx)
	{
		// ロック情報
		if (cell.data != null)
		{
			LockFlag = false;
		}
		else
		{
			LockFlag = true;
		}

		this.VoiceId = cell.voice.sentence_no;
		this.VoiceText = cell.voice.voice_text;
		this.AlbumText = cell.voice.voice_name;
		this.MoodType = cell.voice.mood_need;
		this.FrameType = frame_idx % 2;
		_voice_label = cell.voice.label;
	}

	/// <summary>
	/// Set only by Init, so OnVoicePlay called before Init passes null to PlayVoice.
	/// </summary>
	private string _voice_label;
	/// <summary>
	/// Stopping first means a previously tapped voice does not keep playing under the new one.
	/// </summary>
	public void OnVoicePlay()
	{
		// 念のためすでに再生中のものは再生を止める(デフォルト停止時間は0.5秒)
		NisekoiSoundDriver.Instance.StopVoice(500);
		// ボイスを再生
		NisekoiSoundDriver.Instance.PlayVoice(_voice_label);
	}
}
