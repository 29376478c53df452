/*
 * Delegate types for a coroutine run on a request and the handler it takes.
 */
using System;
using System.Collections;

public abstract partial class PLServer
{
	public delegate void DefaultCallHandlerType(WWWData www, Exception e);

	public delegate IEnumerator DefaultProcessRequestType(RequestBase req, DefaultCallHandlerType handler);
}
