/*
 * Lets a no-argument SceneEventHandler serve as a gCardUse.OnShiningEffect: Invoke drops the
 * GameObject argument and calls the wrapped handler, and Adapt binds a new adapter's Invoke to
 * that delegate type.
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
	internal sealed class ShiningEffectAdapter
	{
		
		protected SceneEventHandler voidHandler;
		
		public ShiningEffectAdapter(SceneEventHandler from)
		{
			
			this.voidHandler = from;
		}

		public void Invoke(GameObject arg0)
		{
			SceneEventHandler closure = this.voidHandler;
			closure.Invoke();
			return;
		}

		public static global::gCardUse.OnShiningEffect Adapt(SceneEventHandler from)
		{
			return new global::gCardUse.OnShiningEffect(new ShiningEffectAdapter(from).Invoke);
		}
	}
}
