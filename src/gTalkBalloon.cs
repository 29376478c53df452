/*
 * Shows a speech balloon with text, starts a voice clip with mouth movement once, and closes on a
 * tap only after a short delay. Each open creates the gadget through GadgetManager and closing
 * destroys it, so IsPlaying only checks whether it exists.
 */
using UnityEngine;
using System;

/*
●使用方法
	gTalkBalloon.OpenTalkBalloon(text, voice_label);
		吹き出しを開き、音声ラベルがあれば音声を再生する。
		WAIT_TIME 秒経過後にタップすると閉じる。

	gTalkBalloon.CloseTalkBalloon();
		吹き出しを閉じる。

	gTalkBalloon.IsPlaying();
		吹き出しが存在しているかを bool で返す。
 */

[Serializable]
public class gTalkBalloon : GadgetBase {

	//----------------------------------------------------------------------
	[NonSerialized]
	public const string SCENE_NAME = "g_talk_balloon";  //ガジェットのシーン名

	[NonSerialized]
	private const double WAIT_TIME = 0.5; //タップで閉じられるようになるまでの待機時間

	public UILabel _textLabel = null;

	private string _text = null;      //ダイアログのテキスト
	private string _voice_label = null;	// 音声ラベル
	private bool _voice_play = false;	// 音声を再生するかどうか
	private bool _close_valid = false;	// 閉じることが有効かどうか

	// 開いてからの経過時間
	private double _time_step = 0;
	
	//----------------------------------------------------------------------

    public static void OpenTalkBalloon(string text, string voice_label)
	{
	    // Open runs from the creation callback, so the label is set once the gadget object exists.
	    GadgetManager.GetInstance().CreateGadget(
	        SCENE_NAME,
	        (GadgetBase gadget_) => {
			    gTalkBalloon gadget = gadget_ as gTalkBalloon;
			    gadget.Open(text, voice_label);
		    }
        );
    }

    public static void CloseTalkBalloon()
	{
		gTalkBalloon gadget = GadgetManager.GetInstance().GetGadgetObject(SCENE_NAME) as gTalkBalloon;
		if(gadget != null) {
			gadget.Close();
		}
	}

	public static bool IsPlaying()
	{
		gTalkBalloon gadget = GadgetManager.GetInstance().GetGadgetObject(SCENE_NAME) as gTalkBalloon;
		return (gadget != null) ? true : false;
	}

	//----------------------------------------------------------------------
	private void Open(string text, string voice_label)
	{
		_text = text;
		_voice_label = voice_label;
		_voice_play = false;
		_close_valid = false;
		_time_step = 0;
		
		_textLabel.text = _text;
	}

	private void Close()
	{
		GadgetManager.GetInstance().DestroyGadget(SCENE_NAME);
	}
	//----------------------------------------------------------------------
	public override void UpdateMain()
	{
		// 何かしらをタップしたら閉じる
		Func<bool> chkTap = () => {
			// Only the first touch counts, and only in its Began phase, so a finger held down does
			// not close the balloon.
			Touch tchinfo = new Touch();
			if( Input.touchCount == 0 ) {
				return false;
			} else {
				tchinfo = Input.GetTouch(0);
				return tchinfo.phase == TouchPhase.Began;
			}
		};

		// A tap before the delay has passed is ignored, not remembered for later.
		if (chkTap() && _close_valid) {
			this.Close();
		} else {
			// 音声を再生する
			if (!_voice_play && _voice_label != null) {
				_voice_play = true;
				gCharacter.GetInstance().PlayVoiceWithMouth(_voice_label);
			}
			// WAIT_TIME秒経過したら閉じられるよう有効にする
			_time_step += 1.0/Application.targetFrameRate;
			if (_time_step >= WAIT_TIME) {
				_close_valid = true;
			}
		}
	}
}
