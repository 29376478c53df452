/*
 * Lets a SceneEventHandler serve as a gCardUse.OnFirstUpdate: both take no arguments, so Invoke
 * just calls the wrapped handler, and Adapt binds a new adapter's Invoke to the target delegate
 * type.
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
	internal sealed class FirstUpdateAdapter
	{
		
		protected SceneEventHandler voidHandler;
		
		public FirstUpdateAdapter(SceneEventHandler from)
		{
			
			this.voidHandler = from;
		}

		public void Invoke()
		{
			SceneEventHandler closure = this.voidHandler;
			closure.Invoke();
			return;
		}

		public static global::gCardUse.OnFirstUpdate Adapt(SceneEventHandler from)
		{
			return new global::gCardUse.OnFirstUpdate(new FirstUpdateAdapter(from).Invoke);
		}
	}
}
