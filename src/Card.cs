using System;
using UnityEngine;

/// <summary>
/// The view of one action card: shows its ticket's sprites, and is renamed to a sort key because the
/// card grid sorts its children by name.
/// </summary>
[Serializable]
public class Card : MonoBehaviour
{
	/// <summary>
	/// One value per sort button, in the order of the buttons.
	/// </summary>
	public enum SortType
	{
		Move,
		Study,
		Girls,
	}

	public TicketMaster master;
	public TicketData data;
	public int depth;
	public CardTrigger trigger;

	private bool mCanSelect = true;

	public static Card Get(GameObject obj)
	{
		return obj.GetComponent<Card>();
	}

	private void Awake()
	{
		if (trigger == null)
		{
			trigger = GetComponent<CardTrigger>();
		}
	}

	private void Update()
	{
		if (master == null)
		{
			return;
		}
		UISprite sprite = GetComponent<UISprite>();
		sprite.spriteName = master.ticketSpriteName;
		sprite.depth = depth;
		SetRankSprite("move", master.moveRankSpriteName);
		SetRankSprite("study", master.studyRankSpriteName);
		SetRankSprite("girls", master.girlsRankSpriteName);
	}

	private void SetRankSprite(string child, string spriteName)
	{
		GameObject obj = UIUtil.TryGetChildObject(gameObject, child);
		if (obj != null)
		{
			obj.GetComponent<UISprite>().spriteName = spriteName;
		}
	}

	/// <summary>
	/// Names the card so that the grid's name order is the sort order: the chosen rank first, highest
	/// first; with isall, the other ranks follow; the ticket id keeps equal cards in a fixed order.
	/// </summary>
	public void SetSortName(Card.SortType type, bool isall)
	{
		if (master == null)
		{
			return;
		}
		int[] ranks = new int[] { master.move_rank, master.study_rank, master.girls_rank };
		string key = string.Format("{0:D2}", 99 - ranks[(int)type]);
		if (isall)
		{
			for (int i = 0; i < ranks.Length; i++)
			{
				if (i != (int)type)
				{
					key += string.Format("{0:D2}", 99 - ranks[i]);
				}
			}
		}
		gameObject.name = key + "_" + string.Format("{0:D8}", data != null ? data.ticket_data_id : 0);
	}

	public void SetVisible(bool value)
	{
		foreach (UISprite sprite in GetComponentsInChildren<UISprite>(true))
		{
			sprite.enabled = value;
		}
	}

	/// <summary>
	/// A card that cannot be selected stays without touch when the list is enabled again.
	/// </summary>
	public void SetEnabled(bool value)
	{
		if (collider != null)
		{
			collider.enabled = value && mCanSelect;
		}
	}

	/// <summary>
	/// A card that cannot be selected is greyed out and takes no touch.
	/// </summary>
	public void CanSelect(bool value)
	{
		mCanSelect = value;
		SetEnabled(value);
		float c = value ? 1f : 0.5f;
		foreach (UISprite sprite in GetComponentsInChildren<UISprite>(true))
		{
			sprite.color = new Color(c, c, c, 1f);
		}
	}
}
