/*
 * Ticket record stored under ticket_data_id; its JSON "date" value fills getdate.
 */
using System;

[Serializable]
public class TicketData:PlayerDataBase
{
	public int  ticket_data_id;
	public int  ticket_master_id;
	public int  status;

	[JsonField("date", true, false)]
	public DateTime getdate;
	public TicketData ()
	{
	}


	public override int Primary ()
	{
		return ticket_data_id;
	}
}
