/*
 * Defines the Boo macro tf_log, which rewrites a `tf_log(msg)` statement at compile time into a
 * two-statement block. The block assigns msg.ToString() to a fresh, uniquely named variable, then
 * calls TestFlight.Log with it. The only difference from tf_checkPoint is the method name in the
 * second statement. Expansion happens only through ExpandGeneratorImpl; ExpandImpl always throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using Boo.Lang.Runtime;
[System.Serializable()]
public sealed class Tf_logMacro : Boo.Lang.Compiler.LexicalInfoPreservingGeneratorMacro {

	
	/// <summary>
	/// Overwritten with the current macro statement each time an expansion starts.
	/// </summary>
	private Boo.Lang.Compiler.Ast.MacroStatement __macro;

	public Tf_logMacro() {
	}

	/// <summary>
	/// The context is required because expansion calls Context.GetUniqueName, so a null context is
	/// rejected immediately.
	/// </summary>
	public Tf_logMacro(Boo.Lang.Compiler.CompilerContext context) : base(context) {
		if (null == context) throw new System.ArgumentNullException("context");
	}

	protected override System.Collections.Generic.IEnumerable<Boo.Lang.Compiler.Ast.Node> ExpandGeneratorImpl(Boo.Lang.Compiler.Ast.MacroStatement tf_log) {
		if (null == tf_log) throw new System.ArgumentNullException("tf_log");
		__macro = tf_log;
		// Any call that is not named tf_log or does not have exactly one expression argument
		// aborts compilation with this message.
		if (!("tf_log" == tf_log.Name) || 1 != tf_log.Arguments.Count || !(tf_log.Arguments[0] is Boo.Lang.Compiler.Ast.Expression)) {
			throw new System.Exception("`tf_log` macro invocation argument(s) did not match definition: `tf_log((msg as Boo.Lang.Compiler.Ast.Expression))`");
		}
		Boo.Lang.Compiler.Ast.Expression msg = tf_log.Arguments[0];
		// The unique name keeps repeated tf_log uses in the same scope from sharing one temporary.
		Boo.Lang.Compiler.Ast.ReferenceExpression logmsg = new Boo.Lang.Compiler.Ast.ReferenceExpression(Context.GetUniqueName("tf_log", "logmsg"));

		Boo.Lang.Compiler.Ast.Block block = new Boo.Lang.Compiler.Ast.Block(Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
		Boo.Lang.Compiler.Ast.Statement[] statements = new Boo.Lang.Compiler.Ast.Statement[2];

		Boo.Lang.Compiler.Ast.BinaryExpression assign = new Boo.Lang.Compiler.Ast.BinaryExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
		assign.Operator = Boo.Lang.Compiler.Ast.BinaryOperatorType.Assign;
		assign.Left = Boo.Lang.Compiler.Ast.Expression.Lift((Boo.Lang.Compiler.Ast.Expression)logmsg);
		Boo.Lang.Compiler.Ast.MethodInvocationExpression toStringCall = new Boo.Lang.Compiler.Ast.MethodInvocationExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
		Boo.Lang.Compiler.Ast.MemberReferenceExpression toStringMember = new Boo.Lang.Compiler.Ast.MemberReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
		toStringMember.Name = "ToString";
		// The argument expression is evaluated once, inside the ToString call, before Log runs.
		toStringMember.Target = Boo.Lang.Compiler.Ast.Expression.Lift(msg);
		toStringCall.Target = toStringMember;
		assign.Right = toStringCall;
		statements[0] = Boo.Lang.Compiler.Ast.Statement.Lift((Boo.Lang.Compiler.Ast.Expression)assign);

		Boo.Lang.Compiler.Ast.MethodInvocationExpression logCall = new Boo.Lang.Compiler.Ast.MethodInvocationExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
		Boo.Lang.Compiler.Ast.MemberReferenceExpression logMember = new Boo.Lang.Compiler.Ast.MemberReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
		logMember.Name = "Log";
		Boo.Lang.Compiler.Ast.ReferenceExpression testFlight = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
		testFlight.Name = "TestFlight";
		// The Log call is built on a bare name reference, so its binding depends on the scope
		// where the block lands.
		logMember.Target = testFlight;
		logCall.Target = logMember;
		logCall.Arguments = Boo.Lang.Compiler.Ast.ExpressionCollection.FromArray(new Boo.Lang.Compiler.Ast.Expression[] {
			Boo.Lang.Compiler.Ast.Expression.Lift((Boo.Lang.Compiler.Ast.Expression)logmsg)});
		statements[1] = Boo.Lang.Compiler.Ast.Statement.Lift((Boo.Lang.Compiler.Ast.Expression)logCall);

		block.Statements = Boo.Lang.Compiler.Ast.StatementCollection.FromArray(statements);
		// The assignment and the call are yielded together as one block so their order is
		// preserved.
		yield return block;
	}

	protected override Boo.Lang.Compiler.Ast.Statement ExpandImpl(Boo.Lang.Compiler.Ast.MacroStatement tf_log) {
		throw new System.NotImplementedException("Boo installed version is older than the new macro syntax 'tf_log' is using. Read BOO-1077 for more info.");
	}
}
