/*
 * Lets a WWWDataHandler serve as a PLServer.DefaultCallHandlerType, whose two arguments arrive
 * typed as object. Invoke converts the first to WWWData and the second to Exception. It calls
 * Boo's RuntimeServices.Coerce only when a value is not already of that type, then passes both to
 * the wrapped handler.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using Boo.Lang.Compiler;
using Boo.Lang.Compiler.Ast;
using Boo.Lang.PatternMatching;
namespace CompilerGenerated
{
	[Serializable]
	internal sealed class CallHandlerAdapter
	{
		
		protected WWWDataHandler handler;
		
		public CallHandlerAdapter(WWWDataHandler from)
		{
			
			this.handler = from;
		}

		public void Invoke(object key, object value)
		{
			WWWDataHandler closure = this.handler;
			object keyObject = key;
			if (!(keyObject is global::WWWData))
			{
				keyObject = RuntimeServices.Coerce(keyObject, typeof(global::WWWData));
			}
			global::WWWData data = (global::WWWData)keyObject;
			object valueObject = value;
			if (!(valueObject is System.Exception))
			{
				valueObject = RuntimeServices.Coerce(valueObject, typeof(System.Exception));
			}
			System.Exception exception = (System.Exception)valueObject;
			closure.Invoke(data, exception);
			return;
		}

		public static global::PLServer.DefaultCallHandlerType Adapt(WWWDataHandler from)
		{
			// Each call builds a new adapter, so each returned delegate holds its own handler.
			return new global::PLServer.DefaultCallHandlerType(new CallHandlerAdapter(from).Invoke);
		}
	}
}
