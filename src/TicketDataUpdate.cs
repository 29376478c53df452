/*
 * Ticket fields as optional nullables; without ticket_data_id the primary key is 0, and null
 * fields hold no value.
 */
using System;

[Serializable]
public class TicketDataUpdate:PlayerDataBase
{
	[JsonOption]
	public int? ticket_data_id;

	[JsonOption]
	public int? ticket_master_id;

	[JsonOption]
	public int? status;

	[JsonField("date", true, false)]
	public DateTime getdate;
	public TicketDataUpdate ()
	{
	}


	public override int Primary ()
	{
		return ticket_data_id.HasValue? ticket_data_id.Value : 0;
	}
}
