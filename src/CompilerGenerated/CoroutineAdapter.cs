/*
 * Lets a CoroutineMethod serve as a CoroutineDelegate, the type that
 * ExtensionsModule.StartCoroutine takes in sTitle. Invoke calls the wrapped method on every call
 * and returns its IEnumerator unchanged, and Adapt binds a new adapter's Invoke.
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
	internal sealed class CoroutineAdapter
	{
		
		protected CoroutineMethod coroutineMethod;
		
		public CoroutineAdapter(CoroutineMethod from)
		{
			
			this.coroutineMethod = from;
		}

		public IEnumerator Invoke()
		{
			CoroutineMethod closure = this.coroutineMethod;
			return closure.Invoke();
		}

		public static CoroutineDelegate Adapt(CoroutineMethod from)
		{
			return new CoroutineDelegate(new CoroutineAdapter(from).Invoke);
		}
	}
}
