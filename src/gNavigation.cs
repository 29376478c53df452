using UnityEngine;

/// <summary>
/// 看板表示(台詞棒表示用に改造)
/// </summary>
[System.Serializable]
public class gNavigation : GadgetBase
{
	/// <summary>
	/// シーン名
	/// </summary>
	[System.NonSerialized]
	public const string SCENE_NAME = "g_navigation";

	/// <summary>
	/// 台詞ラベル
	/// </summary>
	public UILabel _textLabel;

	/// <summary>
	/// 台詞テキスト
	/// </summary>
	private string _text;
	

	/// <summary>
	/// 看板を開く
	/// </summary>
	public static void OpenNavigation(string text)
	{
		// Always asks the manager to create the gadget and sets the text in its ready callback.
		GadgetManager.GetInstance().CreateGadget(SCENE_NAME, delegate (GadgetBase gadget) {
			gNavigation o = gadget as gNavigation;
			o.Open(text);
		});
	}

	/// <summary>
	/// 台詞棒を閉じる
	/// </summary>
	public static void CloseTalkBalloon()
	{
		// Closing destroys the gadget instead of hiding it, so IsPlaying turns false afterwards.
		var o = GadgetManager.GetInstance().GetGadgetObject(SCENE_NAME) as gNavigation;
		if (o != null) { o.Close(); }
	}

	/// <summary>
	/// 台詞棒が存在するか
	/// </summary>
	public static bool IsPlaying()
	{
		var o = GadgetManager.GetInstance().GetGadgetObject(SCENE_NAME) as gNavigation;
		return o != null;
	}

	/// <summary>
	/// 台詞棒を開く
	/// </summary>
	private void Open(string text)
	{
		_text = text;
		_textLabel.text = _text;
	}

	/// <summary>
	/// 台詞棒を閉じる
	/// </summary>
	private void Close()
	{
		GadgetManager.GetInstance().DestroyGadget(SCENE_NAME);
	}

	/// <summary>
	/// ゲージェットの動作
	/// </summary>
	public override void UpdateMain()
	{
		// タップしたら非表示する
		if (Input.touchCount > 0) {
			// Only the first touch is read, and only the frame it begins, so one tap closes the
			// banner.
			Touch t = Input.GetTouch(0);
			if (t.phase == TouchPhase.Began) {
				Close();
			}
		}
	}
}
