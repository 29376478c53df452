/*
 * A voice node in the chart that reports whether the player owns its voice and shows one of three
 * children for the open, next-to-open and locked states.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ChartVoice : ChartObject {
	public	int		voiceID;
	
	// キャッシュ
	private	GameObject	cosVoice01;
	private	GameObject	cosVoice02;
	private	GameObject	cosVoice03;
	
	public override void Init()
	{
		// There is no initialized flag here, so the children are looked up again on every Init
		// call.
		cosVoice01 = gameObject.transform.FindChild( "cos_voice_01" ).gameObject;
		cosVoice02 = gameObject.transform.FindChild( "cos_voice_02" ).gameObject;
		cosVoice03 = gameObject.transform.FindChild( "cos_voice_03" ).gameObject;
	}
	
	public bool	isOpenVoice()
	{ 
		Dictionary<int, PlayerDataBase> datas = Player.GetInstance().voices;
		// Scans every owned voice for a matching master ID, casting each value to HeroinVoiceData.
		foreach( HeroinVoiceData hd in datas.Values )
		{
			if( hd.heroin_voice_master_id == voiceID ) return true;
		}
		
		return false;
	}
	
// 総括オーバーライド
	public override void	SetOpen( bool isOpen, bool isNextOpen )
	{
		// Exactly one child ends up active: 01 when open, otherwise 02 if the previous node is
		// open, else 03.
		cosVoice01.SetActive( isOpen );
		cosVoice02.SetActive( false );
		cosVoice03.SetActive( false );
		if( !isOpen )
		{
			if( isNextOpen ) cosVoice02.SetActive( true );
			else cosVoice03.SetActive( true );
		}
	}
}
