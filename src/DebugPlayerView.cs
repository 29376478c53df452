/*
 * A lazily created MonoBehaviour that survives scene loads and copies three kinds of player data
 * from PlayerData into public arrays. Instance finds or creates the host GameObject by name.
 * Update polls PlayerData.GetDatas for each type about once every 61 frames and rebuilds an array
 * only when its length no longer matches the dictionary's count.
 */
using UnityEngine;

using System.Collections.Generic;

[System.Serializable]
public class DebugPlayerView : MonoBehaviour{

	[System.NonSerialized]
	const string OBJECT_NAME = "__DebugPlayerView__";
	
	[System.NonSerialized]
	const int REFRESH_FRAME = 60;

	[System.NonSerialized]
	static DebugPlayerView _instance;
	
	public static DebugPlayerView Instance {
		get{
			// The cast to Object uses Unity's equality, which also treats a destroyed component as
			// null, so a lost instance is looked up again by name.
			if( ( (Object) _instance ) == (Object) null ) {
				GameObject gobj = GameObject.Find( OBJECT_NAME );
				if( ( (Object) gobj ) == (Object) null ) {
					gobj = new GameObject();
					gobj.name = OBJECT_NAME;
					gobj.transform.localPosition = Vector3.zero;
					gobj.AddComponent<DebugPlayerView>();
					// Keeps the host object alive across scene loads.
					DontDestroyOnLoad( gobj );
				}
				_instance = gobj.GetComponent<DebugPlayerView>();
			}
			return _instance;
		}
	}
    

	/// <summary>
	/// Calling this forces Instance to find or create the host object.
	/// </summary>
	public static void Init(){
		Instance.InitDebug();
	}
    

	private void InitDebug() {
	}
	
	private int wait_count;
	public HeroinData[] _heroin_datas;
	private int voice_data_count;
	public HeroinVoiceData[] _heroin_voice_datas;
	public TicketData[] _ticket_datas;
    

	public void Update() {
		int wait_count2;
		// Because of the post-increment, calls 1 to 60 see 0 through 59 and return early. Call 61
		// sees 60 and refreshes, and then the counter restarts at 0.
		wait_count2 = wait_count++;
		if( wait_count2 < REFRESH_FRAME ) return;
		wait_count = 0;
		Dictionary<int,PlayerDataBase> heroin_datas;
		heroin_datas = PlayerData.GetDatas<HeroinData>();
		// An array is rebuilt only when it is missing or the entry count changed, so a same-size
		// dictionary with different entries leaves the old array in place. Entries follow the
		// dictionary's enumeration order, and `as` stores null for any value of another type.
		if( heroin_datas != null ) if( ( (_heroin_datas) == (null) ) || ( heroin_datas.Count != (_heroin_datas.Length) ) ) {
			HeroinData[] new_heroin_datas;
			new_heroin_datas = new HeroinData[ heroin_datas.Count ];
			int i;
			i = 0;
			foreach( System.Collections.Generic.KeyValuePair<int,PlayerDataBase> kvp in heroin_datas ) {
				new_heroin_datas[ i++ ] = kvp.Value as HeroinData;
			}
			_heroin_datas = new_heroin_datas;
		}
		Dictionary<int,PlayerDataBase> heroin_voice_datas;
		heroin_voice_datas = PlayerData.GetDatas<HeroinVoiceData>();
		// Same rebuild rule as for the heroine data above.
		if( heroin_voice_datas != null ) if( ( (_heroin_voice_datas) == (null) ) || ( heroin_voice_datas.Count != (_heroin_voice_datas.Length) ) ) {
			HeroinVoiceData[] new_heroin_voice_datas;
			new_heroin_voice_datas = new HeroinVoiceData[ heroin_voice_datas.Count ];
			int i;
			i = 0;
			foreach( System.Collections.Generic.KeyValuePair<int,PlayerDataBase> kvp in heroin_voice_datas ) {
				new_heroin_voice_datas[ i++ ] = kvp.Value as HeroinVoiceData;
			}
			_heroin_voice_datas = new_heroin_voice_datas;
		}
		Dictionary<int,PlayerDataBase> ticket_datas;
		ticket_datas = PlayerData.GetDatas<TicketData>();
		// Same rebuild rule again, applied to ticket data.
		if( ticket_datas != null ) if( ( (_ticket_datas) == (null) ) || ( ticket_datas.Count != (_ticket_datas.Length) ) ) {
			TicketData[] new_ticket_datas;
			new_ticket_datas = new TicketData[ ticket_datas.Count ];
			int i;
			i = 0;
			foreach( System.Collections.Generic.KeyValuePair<int,PlayerDataBase> kvp in ticket_datas ) {
				new_ticket_datas[ i++ ] = kvp.Value as TicketData;
			}
			_ticket_datas = new_ticket_datas;
		}
	}
}
