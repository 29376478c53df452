// Stand-in for the Boo compiler's macro-expansion step (the host of the game's Boo macros): builds a
// MacroStatement for each macro keyword as the parser would, finds the macro class by the compiler's naming rule
// (keyword `app_log` -> class App_logMacro), runs its expansion through ExpandGenerator and prints each yielded
// node: its kind, its name and its Boo text. Each macro then gets a wrong argument shape and prints its error.
using System;
using System.Collections.Generic;
using Boo.Lang.Compiler;
using Boo.Lang.Compiler.Ast;

static class Program
{
	// One compiler run: unique names count up across all expansions.
	static readonly CompilerContext context = new CompilerContext();
	static int line;

	static int Main()
	{
		Console.WriteLine("# expansions");
		Expand(Macro("app_log", Str("x")));
		Expand(Macro("app_warning", Str("x")));
		Expand(Macro("app_error", Str("x")));
		Expand(Macro("app_assert", Ref("ok"), Str("x")));
		Expand(Macro("assert_fail", Str("x")));
		Expand(Macro("tf_log", Str("x")));
		Expand(Macro("tf_checkPoint", Str("x")));
		Expand(Macro("ApiCallImpl"));
		Expand(WithBody(Macro("boot_menu_func", Str("A")), Call("Debug", "Log", Str("A pressed"))));
		Expand(WithBody(Macro("boot_menu_func", Str("A")), Call("Debug", "Log", Str("A again"))));
		Expand(Macro("gadget_singleton", Str("g_status"), Ref("gStatus")));

		Console.WriteLine();
		Console.WriteLine("# wrong argument shapes");
		int refused = 0;
		refused += Refuse(Macro("app_log"));
		refused += Refuse(Macro("app_warning", Str("x"), Str("y")));
		refused += Refuse(Macro("app_error"));
		refused += Refuse(Macro("app_assert", Ref("ok")));
		refused += Refuse(Macro("assert_fail", Str("x"), Str("y")));
		refused += Refuse(Macro("tf_log"));
		refused += Refuse(Macro("tf_checkPoint", Str("x"), Str("y")));
		refused += Refuse(WithBody(Macro("boot_menu_func", Ref("A")), Call("Debug", "Log", Str("A"))));
		refused += Refuse(Macro("gadget_singleton", Str("g_status"), Str("gStatus")));
		// ApiCallImpl declares no arguments and checks none, so every shape expands.
		int applied = Refuse(Macro("ApiCallImpl", Str("x")));
		Console.WriteLine();
		Console.WriteLine(refused + " of 9 checking macros refused their wrong shape; ApiCallImpl " + (applied == 0 ? "accepted its extra argument" : "refused"));
		return refused == 9 && applied == 0 ? 0 : 1;
	}

	static MacroStatement Macro(string keyword, params Expression[] args)
	{
		return new MacroStatement(new LexicalInfo("example.boo", ++line, 1)) { Name = keyword, Arguments = ExpressionCollection.FromArray(args) };
	}

	static MacroStatement WithBody(MacroStatement macro, params Expression[] lines)
	{
		List<Statement> statements = new List<Statement>();
		foreach (Expression e in lines)
			statements.Add(Statement.Lift(e));
		macro.Body = new Block(LexicalInfo.Empty) { Statements = StatementCollection.FromArray(statements.ToArray()) };
		return macro;
	}

	static Expression Str(string value)
	{
		return new StringLiteralExpression(LexicalInfo.Empty) { Value = value };
	}

	static Expression Ref(string name)
	{
		return new ReferenceExpression(name);
	}

	static Expression Call(string target, string member, params Expression[] args)
	{
		return new MethodInvocationExpression(LexicalInfo.Empty)
		{
			Target = new MemberReferenceExpression(LexicalInfo.Empty) { Name = member, Target = Ref(target) },
			Arguments = ExpressionCollection.FromArray(args),
		};
	}

	// The compiler's rule: keyword `tf_log` is expanded by the class Tf_logMacro, made with the compiler's context.
	static LexicalInfoPreservingGeneratorMacro MacroFor(string keyword)
	{
		string className = char.ToUpperInvariant(keyword[0]) + keyword.Substring(1) + "Macro";
		Type type = typeof(App_logMacro).Assembly.GetType(className, true);
		return (LexicalInfoPreservingGeneratorMacro)Activator.CreateInstance(type, context);
	}

	static List<Node> Run(MacroStatement macro)
	{
		return new List<Node>(MacroFor(macro.Name).ExpandGenerator(macro));
	}

	static void Expand(MacroStatement macro)
	{
		Console.WriteLine();
		Console.WriteLine(macro.LexicalInfo + ": " + Indent(macro.ToString(), "    "));
		foreach (Node node in Run(macro))
		{
			if (node is Block)
			{
				Block block = (Block)node;
				Console.WriteLine("  Block, " + block.Statements.Count + " statements, replaces the macro statement at " + block.LexicalInfo);
				foreach (Statement s in block.Statements)
					Console.WriteLine("    " + s.GetType().Name + ": " + Indent(s.ToString(), "      "));
			}
			else if (node is TypeMember)
			{
				TypeMember member = (TypeMember)node;
				Console.WriteLine("  " + member.GetType().Name + " " + member.Name + " [" + member.Modifiers + "], added to the enclosing class");
				Console.WriteLine("      " + Indent(member.ToString(), "      "));
			}
			else
				Console.WriteLine("  " + node.GetType().Name + ": " + Indent(node.ToString(), "      "));
		}
	}

	// Returns 1 when the macro refused the statement with its own error, 0 when it expanded it.
	static int Refuse(MacroStatement macro)
	{
		Console.WriteLine();
		Console.WriteLine(macro.LexicalInfo + ": " + Indent(macro.ToString(), "    "));
		try
		{
			List<Node> nodes = Run(macro);
			Console.WriteLine("  expanded into " + nodes.Count + " node(s)");
			return 0;
		}
		catch (Exception e)
		{
			Console.WriteLine("  " + e.GetType().FullName + ": " + e.Message);
			return 1;
		}
	}

	static string Indent(string text, string prefix)
	{
		return text.Replace("\n", "\n" + prefix);
	}
}
