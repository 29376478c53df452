/*
 * Lets a GadgetHandler serve as a DialogHandler: Adapt wraps the handler in a new adapter, and
 * Invoke casts the gDialog2btn it receives to GadgetBase and passes it on.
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
	internal sealed class DialogAdapter
	{
		
		protected GadgetHandler gadgetHandler;
		
		public DialogAdapter(GadgetHandler from)
		{
			
			this.gadgetHandler = from;
		}

		public void Invoke(global::gDialog2btn arg0)
		{
			GadgetHandler closure = this.gadgetHandler;
			closure.Invoke((global::GadgetBase)arg0);
			return;
		}

		public static DialogHandler Adapt(GadgetHandler from)
		{
			return new DialogHandler(new DialogAdapter(from).Invoke);
		}
	}
}
