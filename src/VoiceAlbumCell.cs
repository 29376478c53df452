/// <summary>
/// Plain holder for one album entry: a voice master row, its album, and player data that stays null
/// when the player does not own the voice.
/// </summary>
public class VoiceAlbumCell
{
	public HeroinVoiceMaster voice;
	public AlbumMaster album;
	public HeroinVoiceData data;
}
