/*
 * Empty scene for the card-buy menu; it adds nothing to SceneBase.
 */
using System;
using UnityEngine;
using Boo.Lang;

[Serializable()]
public class sBuyCardMenu : SceneBase
{
	public sBuyCardMenu()
	{
	}
}
