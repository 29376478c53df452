using System;
using UnityEngine;

/// <summary>
/// The last step of the pack opening: shows the bought cards, one Card view per ticket, in order.
/// </summary>
[Serializable]
public class CardPackBuy2 : MonoBehaviour
{
	public void SetCards(int[] ids)
	{
		Card[] cards = GetComponentsInChildren<Card>(true);
		for (int i = 0; i < cards.Length && i < ids.Length; i++)
		{
			cards[i].master = MasterData.FindMaster<TicketMaster>(ids[i]);
		}
	}
}
