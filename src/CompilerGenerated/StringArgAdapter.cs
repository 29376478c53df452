using System;
using UnityEngine;
using Boo.Lang.Runtime;
using Boo.Lang.Compiler;
using Boo.Lang.Compiler.Ast;
using Boo.Lang.PatternMatching;
namespace CompilerGenerated
{
	/// <summary>
	/// Lets a no-argument handler serve as a SceneManager.SceneChangeHandler. The string argument
	/// is always discarded.
	/// </summary>
	[Serializable]
	internal sealed class StringArgAdapter
	{
		
		protected SceneEventHandler voidHandler;
		
		public StringArgAdapter(SceneEventHandler from)
		{
			
			this.voidHandler = from;
		}

		public void Invoke(string arg0)
		{
			SceneEventHandler closure = this.voidHandler;
			closure.Invoke();
			return;
		}

		public static global::SceneManager.SceneChangeHandler Adapt(SceneEventHandler from)
		{
			return new global::SceneManager.SceneChangeHandler(new StringArgAdapter(from).Invoke);
		}
	}
}
