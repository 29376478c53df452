/*
 * Lets a GadgetHandler serve as a CircleMenuHandler: Adapt wraps the handler in a new adapter, and
 * Invoke casts the gCircleMenu it receives to GadgetBase and passes it on.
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
	internal sealed class CircleMenuAdapter
	{
		
		protected GadgetHandler gadgetHandler;
		
		public CircleMenuAdapter(GadgetHandler from)
		{
			
			this.gadgetHandler = from;
		}

		public void Invoke(global::gCircleMenu arg0)
		{
			GadgetHandler closure = this.gadgetHandler;
			closure.Invoke((global::GadgetBase)arg0);
			return;
		}

		public static CircleMenuHandler Adapt(GadgetHandler from)
		{
			return new CircleMenuHandler(new CircleMenuAdapter(from).Invoke);
		}
	}
}
