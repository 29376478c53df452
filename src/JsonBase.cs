using System;

/// <summary>
/// Base of every object the game turns into JSON or MessagePack and back: masters, player data,
/// requests, responses, Config. The conversions are the extension methods of JsonBaseModule; which
/// fields take part is decided by the Json* attributes (see JsonBaseModule).
/// </summary>
[Serializable]
public class JsonBase
{
	public JsonBase()
	{
	}
}

// PlayerDataBase.cs imports this namespace; everything of the JSON layer itself is global.
namespace ZENMERO.Json
{
}
