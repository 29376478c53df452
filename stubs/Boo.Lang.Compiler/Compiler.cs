// Stand-in for the Boo compiler's macro host (Boo.Lang.Compiler.dll): CompilerContext.GetUniqueName,
// the compiler component's Context and LexicalInfoPreservingGeneratorMacro, whose public ExpandGenerator
// runs a macro's ExpandGeneratorImpl as the compiler's macro expansion does.
using System.Collections.Generic;
using System.Text;
using Boo.Lang.Compiler.Ast;

namespace Boo.Lang.Compiler
{
	public class CompilerContext
	{
		int localIndex;

		// A name no source can hold ("$" is not allowed in Boo names), one new number per call: "$app_log$logmsg$1".
		public string GetUniqueName(params string[] components)
		{
			StringBuilder name = new StringBuilder();
			if (components != null)
			{
				foreach (string c in components)
					name.Append('$').Append(c);
			}
			return name.Append('$').Append(++localIndex).ToString();
		}
	}

	public abstract class AbstractCompilerComponent
	{
		CompilerContext context;

		protected AbstractCompilerComponent()
		{
		}

		protected AbstractCompilerComponent(CompilerContext context)
		{
			this.context = context;
		}

		protected CompilerContext Context { get { return context; } }
	}

	public abstract class LexicalInfoPreservingGeneratorMacro : AbstractCompilerComponent
	{
		protected LexicalInfoPreservingGeneratorMacro()
		{
		}

		protected LexicalInfoPreservingGeneratorMacro(CompilerContext context) : base(context)
		{
		}

		// The compiler's entry: enumerates the macro's generator lazily and gives every yielded node (and the
		// nodes under it) that has no position of its own the position of the macro statement it replaces.
		public IEnumerable<Node> ExpandGenerator(MacroStatement macro)
		{
			IEnumerable<Node> nodes = ExpandGeneratorImpl(macro);
			if (nodes == null)
				yield break;
			foreach (Node node in nodes)
			{
				if (node != null && macro != null)
					node.PreserveLexicalInfo(macro.LexicalInfo);
				yield return node;
			}
		}

		protected abstract IEnumerable<Node> ExpandGeneratorImpl(MacroStatement macro);

		protected abstract Statement ExpandImpl(MacroStatement macro);
	}
}
