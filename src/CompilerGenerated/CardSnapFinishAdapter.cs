/*
 * Lets a no-argument SceneEventHandler serve as a CardTrigger.OnCardSnapFinish: Adapt binds a new
 * adapter's Invoke to that delegate type, and Invoke ignores the GameObject it receives and calls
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
	internal sealed class CardSnapFinishAdapter
	{
		
		protected SceneEventHandler voidHandler;
		
		public CardSnapFinishAdapter(SceneEventHandler from)
		{
			
			this.voidHandler = from;
		}

		public void Invoke(GameObject arg0)
		{
			SceneEventHandler closure = this.voidHandler;
			closure.Invoke();
			return;
		}

		public static global::CardTrigger.OnCardSnapFinish Adapt(SceneEventHandler from)
		{
			return new global::CardTrigger.OnCardSnapFinish(new CardSnapFinishAdapter(from).Invoke);
		}
	}
}
