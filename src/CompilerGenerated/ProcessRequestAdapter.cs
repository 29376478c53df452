/*
 * Lets a RequestHandler serve as a PLServer.DefaultProcessRequestType, whose arguments arrive
 * typed as object. Invoke converts the first to RequestBase and the second to
 * PLServer.DefaultCallHandlerType, using RuntimeServices.Coerce only when a value is not already
 * of that type. It returns the handler's IEnumerator as is. The callback argument has the same
 * delegate type that CallHandlerAdapter.Adapt produces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;
using Boo.Lang.Compiler;
using Boo.Lang.Compiler.Ast;
using Boo.Lang.PatternMatching;
namespace CompilerGenerated
{
	[Serializable]
	internal sealed class ProcessRequestAdapter
	{
		
		protected RequestHandler requestHandler;
		
		public ProcessRequestAdapter(RequestHandler from)
		{
			
			this.requestHandler = from;
		}

		/// <summary>
		/// The parameters are named after the types they are coerced to, but both are plain
		/// objects.
		/// </summary>
		public IEnumerator Invoke(object RequestBase, object DefaultCallHandlerType)
		{
			RequestHandler closure = this.requestHandler;
			object requestObject = RequestBase;
			if (!(requestObject is global::RequestBase))
			{
				requestObject = RuntimeServices.Coerce(requestObject, typeof(global::RequestBase));
			}
			global::RequestBase request = (global::RequestBase)requestObject;
			object handlerObject = DefaultCallHandlerType;
			if (!(handlerObject is global::PLServer.DefaultCallHandlerType))
			{
				handlerObject = RuntimeServices.Coerce(handlerObject, typeof(global::PLServer.DefaultCallHandlerType));
			}
			global::PLServer.DefaultCallHandlerType callHandler = (global::PLServer.DefaultCallHandlerType)handlerObject;
			return closure.Invoke(request, callHandler);
		}

		public static global::PLServer.DefaultProcessRequestType Adapt(RequestHandler from)
		{
			return new global::PLServer.DefaultProcessRequestType(new ProcessRequestAdapter(from).Invoke);
		}
	}
}
