/*
 * Defines the Boo macro tf_checkPoint, which rewrites a `tf_checkPoint(msg)` statement at compile
 * time. The rewrite is a block that first stores msg.ToString() in a fresh, uniquely named
 * variable, then passes that variable to TestFlight.PassCheckPoint. Only the generator path
 * ExpandGeneratorImpl performs the expansion; ExpandImpl always throws. All generated nodes carry
 * empty lexical info.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using Boo.Lang.Runtime;
[System.Serializable()]
public sealed class Tf_checkPointMacro : Boo.Lang.Compiler.LexicalInfoPreservingGeneratorMacro {

	
	/// <summary>
	/// Set to the statement being expanded at the start of every expansion, so it always holds the
	/// most recent one.
	/// </summary>
	private Boo.Lang.Compiler.Ast.MacroStatement __macro;

	public Tf_checkPointMacro() {
	}

	/// <summary>
	/// The context supplies GetUniqueName during expansion, so a null context is rejected up front.
	/// </summary>
	public Tf_checkPointMacro(Boo.Lang.Compiler.CompilerContext context) : base(context) {
		if (null == context) throw new System.ArgumentNullException("context");
	}

	protected override System.Collections.Generic.IEnumerable<Boo.Lang.Compiler.Ast.Node> ExpandGeneratorImpl(Boo.Lang.Compiler.Ast.MacroStatement tf_checkPoint) {
		if (null == tf_checkPoint) throw new System.ArgumentNullException("tf_checkPoint");
		__macro = tf_checkPoint;
		// The macro accepts exactly one argument, and it must be an expression. Any other name or
		// argument count fails compilation with the message below.
		if (!("tf_checkPoint" == tf_checkPoint.Name) || 1 != tf_checkPoint.Arguments.Count || !(tf_checkPoint.Arguments[0] is Boo.Lang.Compiler.Ast.Expression)) {
			throw new System.Exception("`tf_checkPoint` macro invocation argument(s) did not match definition: `tf_checkPoint((msg as Boo.Lang.Compiler.Ast.Expression))`");
		}
		Boo.Lang.Compiler.Ast.Expression msg = tf_checkPoint.Arguments[0];
		// GetUniqueName makes the temporary's name distinct per expansion, so two checkpoints in
		// one scope do not collide.
		Boo.Lang.Compiler.Ast.ReferenceExpression logmsg = new Boo.Lang.Compiler.Ast.ReferenceExpression(Context.GetUniqueName("tf_checkPoint", "logmsg"));

		Boo.Lang.Compiler.Ast.Block block = new Boo.Lang.Compiler.Ast.Block(Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
		Boo.Lang.Compiler.Ast.Statement[] statements = new Boo.Lang.Compiler.Ast.Statement[2];

		Boo.Lang.Compiler.Ast.BinaryExpression assign = new Boo.Lang.Compiler.Ast.BinaryExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
		assign.Operator = Boo.Lang.Compiler.Ast.BinaryOperatorType.Assign;
		assign.Left = Boo.Lang.Compiler.Ast.Expression.Lift((Boo.Lang.Compiler.Ast.Expression)logmsg);
		Boo.Lang.Compiler.Ast.MethodInvocationExpression toStringCall = new Boo.Lang.Compiler.Ast.MethodInvocationExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
		Boo.Lang.Compiler.Ast.MemberReferenceExpression toStringMember = new Boo.Lang.Compiler.Ast.MemberReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
		toStringMember.Name = "ToString";
		// msg is evaluated once, as the receiver of ToString. Its text is fixed before the
		// checkpoint call runs.
		toStringMember.Target = Boo.Lang.Compiler.Ast.Expression.Lift(msg);
		toStringCall.Target = toStringMember;
		assign.Right = toStringCall;
		statements[0] = Boo.Lang.Compiler.Ast.Statement.Lift((Boo.Lang.Compiler.Ast.Expression)assign);

		Boo.Lang.Compiler.Ast.MethodInvocationExpression checkPointCall = new Boo.Lang.Compiler.Ast.MethodInvocationExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
		Boo.Lang.Compiler.Ast.MemberReferenceExpression checkPointMember = new Boo.Lang.Compiler.Ast.MemberReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
		checkPointMember.Name = "PassCheckPoint";
		Boo.Lang.Compiler.Ast.ReferenceExpression testFlight = new Boo.Lang.Compiler.Ast.ReferenceExpression(Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
		testFlight.Name = "TestFlight";
		// The target is a bare name reference, so it resolves wherever the expanded block is
		// compiled.
		checkPointMember.Target = testFlight;
		checkPointCall.Target = checkPointMember;
		checkPointCall.Arguments = Boo.Lang.Compiler.Ast.ExpressionCollection.FromArray(new Boo.Lang.Compiler.Ast.Expression[] {
			Boo.Lang.Compiler.Ast.Expression.Lift((Boo.Lang.Compiler.Ast.Expression)logmsg)});
		statements[1] = Boo.Lang.Compiler.Ast.Statement.Lift((Boo.Lang.Compiler.Ast.Expression)checkPointCall);

		block.Statements = Boo.Lang.Compiler.Ast.StatementCollection.FromArray(statements);
		// A single block is yielded, keeping both statements together and in order at the call
		// site.
		yield return block;
	}

	protected override Boo.Lang.Compiler.Ast.Statement ExpandImpl(Boo.Lang.Compiler.Ast.MacroStatement tf_checkPoint) {
		throw new System.NotImplementedException("Boo installed version is older than the new macro syntax 'tf_checkPoint' is using. Read BOO-1077 for more info.");
	}
}
