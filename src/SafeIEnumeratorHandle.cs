using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Holds a coroutine factory. The coroutine it runs logs an exception from its body and ends there,
/// instead of taking its caller down with it.
/// </summary>
public class SafeIEnumeratorHandle
{
	private readonly Func<IEnumerator> _factory;

	public SafeIEnumeratorHandle(Func<IEnumerator> factory)
	{
		_factory = factory;
	}

	public IEnumerator Run()
	{
		IEnumerator e;
		try
		{
			e = _factory();
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
			yield break;
		}
		while (true)
		{
			try
			{
				if (e == null || !e.MoveNext())
				{
					yield break;
				}
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
				yield break;
			}
			yield return e.Current;
		}
	}
}
