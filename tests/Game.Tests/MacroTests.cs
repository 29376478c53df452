/*
 * Each fact builds a MacroStatement and finds the macro class by the keyword's naming rule in the
 * assembly that holds App_logMacro. It expands that class with a fresh CompilerContext and
 * inspects the yielded AST nodes by node type, modifiers and printed form. Argument-shape failures
 * are raised by the same Expand call, so Record.Exception catches them there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Boo.Lang.Compiler;
using Boo.Lang.Compiler.Ast;
using Boo.Lang.PatternMatching;
using Xunit;

namespace Game.Tests
{
	/// The game's Boo macros (jobs M01-M10), expanded as the Boo compiler does: keyword `tf_log` -> class Tf_logMacro.
	public class MacroTests
	{
		static List<Node> Expand(string keyword, params Expression[] args)
		{
			return Expand(new MacroStatement(LexicalInfo.Empty) { Name = keyword, Arguments = ExpressionCollection.FromArray(args) });
		}

		static List<Node> Expand(MacroStatement macro)
		{
			// The keyword's first letter is upper-cased and Macro appended, so tf_log gives
			// Tf_logMacro; the true argument makes an unknown keyword throw instead of returning
			// null.
			Type type = typeof(App_logMacro).Assembly.GetType(char.ToUpperInvariant(macro.Name[0]) + macro.Name.Substring(1) + "Macro", true);
			var instance = (LexicalInfoPreservingGeneratorMacro)Activator.CreateInstance(type, new CompilerContext());
			// ToList runs the lazy generator to its end, so expansion errors are thrown inside
			// Expand rather than later.
			return instance.ExpandGenerator(macro).ToList();
		}

		static Expression Str(string value) { return new StringLiteralExpression(LexicalInfo.Empty) { Value = value }; }

		[Theory]
		[InlineData("app_log", "Debug.Log($app_log$logmsg$1)")]
		[InlineData("app_warning", "Debug.LogWarning($app_warning$logmsg$1)")]
		[InlineData("app_error", "Debug.LogError($app_error$logmsg$1)")]
		[InlineData("tf_log", "TestFlight.Log($tf_log$logmsg$1)")]
		[InlineData("tf_checkPoint", "TestFlight.PassCheckPoint($tf_checkPoint$logmsg$1)")]
		[InlineData("app_assert", "assert ok, $app_assert$logmsg$1")]
		[InlineData("assert_fail", "assert $assert_fail$fail$1, 'x'")]
		public void LogAndAssertMacrosStoreTheMessageInAFreshLocalThenUseIt(string keyword, string use)
		{
			// app_assert takes a condition before its message; the other macros take only the
			// message.
			Expression[] args = keyword == "app_assert" ? new Expression[] { new ReferenceExpression("ok"), Str("x") } : new[] { Str("x") };
			Block block = Assert.IsType<Block>(Assert.Single(Expand(keyword, args)));
			Assert.Equal(2, block.Statements.Count);
			// The first statement assigns the message to a local named after the keyword between
			// dollar signs; the second is the macro's use of that local.
			var assign = (BinaryExpression)((ExpressionStatement)block.Statements[0]).Expression;
			Assert.Equal(BinaryOperatorType.Assign, assign.Operator);
			Assert.StartsWith("$" + keyword + "$", ((ReferenceExpression)assign.Left).Name);
			Assert.Equal(use, block.Statements[1].ToString());
		}

		[Fact]
		public void ApiCallImplPollsTheRequestInAWhileLoopThenCallsBackAndDisposes()
		{
			Block block = Assert.IsType<Block>(Assert.Single(Expand("ApiCallImpl")));
			Assert.Equal(8, block.Statements.Count);
			// Of the eight statements the sixth is the polling loop, whose body runs one
			// expression, two ifs and a yield on each pass; the callback and Dispose come last.
			var loop = Assert.IsType<WhileStatement>(block.Statements[5]);
			Assert.Equal(new[] { "ExpressionStatement", "IfStatement", "IfStatement", "YieldStatement" }, loop.Block.Statements.Select(s => s.GetType().Name));
			Assert.Equal("callback(www, null)", block.Statements[6].ToString());
			Assert.Equal("www.Dispose()", block.Statements[7].ToString());
		}

		[Fact]
		public void BootMenuFuncMakesProtectedMenuMethodsWithRisingIndexes()
		{
			var indexes = new List<long>();
			foreach (string body in new[] { "A1", "A2" })
			{
				var macro = new MacroStatement(LexicalInfo.Empty) { Name = "boot_menu_func", Arguments = ExpressionCollection.FromArray(Str("A")) };
				// The body is one string expression, so the generated method body prints as that
				// quoted literal.
				macro.Body = new Block(LexicalInfo.Empty) { Statements = StatementCollection.FromArray(Statement.Lift(Str(body))) };
				Method method = Assert.IsType<Method>(Assert.Single(Expand(macro)));
				Assert.Equal(TypeMemberModifiers.Protected, method.Modifiers);
				Assert.StartsWith("$boot_menu_func$", method.Name);
				Assert.Equal("'" + body + "'", method.Body.ToString());
				Boo.Lang.Compiler.Ast.Attribute item = Assert.Single(method.Attributes);
				Assert.Equal("BootMenuItem", item.Name);
				Assert.Equal("'A'", item.NamedArguments[0].Second.ToString());
				// The attribute's first named argument carries the macro's string argument and the
				// second the index.
				indexes.Add(((IntegerLiteralExpression)item.NamedArguments[1].Second).Value);
			}
			// The counter is shared by every expansion of the run and starts at 2.
			Assert.True(indexes[0] >= 2);
			// Two expansions in a row get consecutive indexes, such as 5 then 6.
			Assert.Equal(indexes[0] + 1, indexes[1]);
		}

		[Fact]
		public void GadgetSingletonMakesTheNineGadgetMembers()
		{
			List<Node> members = Expand("gadget_singleton", Str("g_status"), new ReferenceExpression("gStatus"));
			// ShowGadget and HideGadget each appear twice, as two members of the same name;
			// GetInstance returns the type given as the second argument, and GetGadgetName is an
			// override.
			Assert.Equal(new[] { "GADGET_SCENE_NAME", "ShowGadget", "ShowGadget", "HideGadget", "HideGadget", "GetInstance", "IsValidGadget", "IsShowStableGadget", "GetGadgetName" },
				members.Cast<TypeMember>().Select(m => m.Name));
			Assert.Equal("public static final GADGET_SCENE_NAME = 'g_status'", members[0].ToString());
			Assert.Equal("gStatus", ((SimpleTypeReference)((Method)members[5]).ReturnType).Name);
			Assert.Equal(TypeMemberModifiers.Override, ((Method)members[8]).Modifiers);
		}

		[Theory]
		[InlineData("app_log")]
		[InlineData("app_warning", "x", "y")]
		[InlineData("app_error")]
		[InlineData("app_assert", "x")]
		[InlineData("assert_fail", "x", "y")]
		[InlineData("tf_log")]
		[InlineData("tf_checkPoint", "x", "y")]
		[InlineData("boot_menu_func")]
		[InlineData("gadget_singleton", "g_status", "gStatus")]
		public void AWrongArgumentShapeIsRefusedWithTheMacrosOwnError(string keyword, params string[] args)
		{
			// Every argument is a string literal, so each case has the wrong count or kind:
			// gadget_singleton wants a reference second and fails its pattern match with a
			// MatchError, while the others throw a plain Exception that quotes their definition.
			Exception e = Record.Exception(() => Expand(keyword, args.Select(Str).ToArray()));
			if (keyword == "gadget_singleton")
				Assert.Equal("`gadget_singleton` failed to match `gadget_singleton 'g_status', 'gStatus'`", Assert.IsType<MatchError>(e).Message);
			else
				Assert.StartsWith("`" + keyword + "` macro invocation argument(s) did not match definition: `" + keyword + "(", Assert.IsType<Exception>(e).Message);
		}
	}
}
