/*
 * Expands an ApiCallImpl macro statement into one Boo block that starts a WWW request and polls it
 * until it finishes, fails, times out or is cancelled. ExpandGeneratorImpl builds that block as an
 * AST. The block refers to url, bin, headers, callback, TimeOutSpan and Interrept by name only, so
 * those names must resolve wherever the macro is used. The block's loop contains a yield, so the
 * method that receives it becomes a generator and checks the request once each time it resumes.
 * ExpandImpl only throws, so code comes from the generator path alone.
 */
using Boo.Lang.Compiler;
using Boo.Lang.Compiler.Ast;
using Boo.Lang;

/// <summary>
/// Marked serializable for the standard .NET serializers; the only instance state this class adds
/// is __macro.
/// </summary>
[System.Serializable]
public sealed class ApiCallImplMacro : LexicalInfoPreservingGeneratorMacro
{
	/// <summary>
	/// Set from the argument at the start of each expansion, so it refers to the latest statement
	/// this instance expanded.
	/// </summary>
	MacroStatement __macro;
	
	/// <summary>
	/// Calls the base parameterless constructor and takes no context; the null check below applies
	/// only to the other constructor.
	/// </summary>
	public ApiCallImplMacro()
	{
	}
	
	/// <summary>
	/// The context goes to the base constructor before this body runs, so the base sees a null
	/// context before the ArgumentNullException below is thrown.
	/// </summary>
	public ApiCallImplMacro(CompilerContext context) : 
			base(context)
	{
		// Rejects a null context and names the parameter in the exception.
		if (null == context) throw new System.ArgumentNullException("context");
		
	}
	
	/// <summary>
	/// Yields exactly one Block, built fresh on every call, and then ends. Statement.Lift wraps
	/// each expression or statement so that it fits a statement collection. Every node is created
	/// with LexicalInfo.Empty and carries no source position of its own.
	/// </summary>
	override protected System.Collections.Generic.IEnumerable<Node> ExpandGeneratorImpl(MacroStatement ApiCallImpl)
	{
		// Iterator bodies run lazily in C#, so this check fires on the first MoveNext, not when
		// the method is called.
		if (null == ApiCallImpl) throw new System.ArgumentNullException("ApiCallImpl");
		// Recorded before the block is built, so the field is set even though building the block
		// never reads it.
		__macro = ApiCallImpl;
		{
			yield return new Block(LexicalInfo.Empty) { Statements = StatementCollection.FromArray(new Statement[] {
				Statement.Lift(new Boo.Lang.Compiler.Ast.BinaryExpression(LexicalInfo.Empty) { Operator = Boo.Lang.Compiler.Ast.BinaryOperatorType.Assign, Left = new ReferenceExpression(LexicalInfo.Empty) { Name = @"cancel" }, Right = new BoolLiteralExpression(LexicalInfo.Empty) { Value = false } }),
				Statement.Lift(new Boo.Lang.Compiler.Ast.BinaryExpression(LexicalInfo.Empty) { Operator = Boo.Lang.Compiler.Ast.BinaryOperatorType.Assign, Left = new ReferenceExpression(LexicalInfo.Empty) { Name = @"startTime" }, Right = new Boo.Lang.Compiler.Ast.MemberReferenceExpression(LexicalInfo.Empty) { Name = @"Now", Target = new ReferenceExpression(LexicalInfo.Empty) { Name = @"DateTime" } } }),
				Statement.Lift(new Boo.Lang.Compiler.Ast.BinaryExpression(LexicalInfo.Empty) { Operator = Boo.Lang.Compiler.Ast.BinaryOperatorType.Assign, Left = new ReferenceExpression(LexicalInfo.Empty) { Name = @"www" }, Right = new MethodInvocationExpression(LexicalInfo.Empty) { Target = new ReferenceExpression(LexicalInfo.Empty) { Name = @"WWW" }, Arguments = ExpressionCollection.FromArray(new Expression[] { new ReferenceExpression(LexicalInfo.Empty) { Name = @"url" }, new ReferenceExpression(LexicalInfo.Empty) { Name = @"bin" }, new ReferenceExpression(LexicalInfo.Empty) { Name = @"headers" } }) } }),
				Statement.Lift(new Boo.Lang.Compiler.Ast.BinaryExpression(LexicalInfo.Empty) { Operator = Boo.Lang.Compiler.Ast.BinaryOperatorType.Assign, Left = new ReferenceExpression(LexicalInfo.Empty) { Name = @"lastprogress" }, Right = new Boo.Lang.Compiler.Ast.MemberReferenceExpression(LexicalInfo.Empty) { Name = @"progress", Target = new ReferenceExpression(LexicalInfo.Empty) { Name = @"www" } } }),
				Statement.Lift(new Boo.Lang.Compiler.Ast.BinaryExpression(LexicalInfo.Empty) { Operator = Boo.Lang.Compiler.Ast.BinaryOperatorType.Assign, Left = new ReferenceExpression(LexicalInfo.Empty) { Name = @"lastprogressTime" }, Right = new ReferenceExpression(LexicalInfo.Empty) { Name = @"startTime" } }),
				Statement.Lift(new WhileStatement(LexicalInfo.Empty) {
					Condition = new BoolLiteralExpression(LexicalInfo.Empty) { Value = true },
					Block = new Block(LexicalInfo.Empty) { Statements = StatementCollection.FromArray(new Statement[] {
						Statement.Lift(new Boo.Lang.Compiler.Ast.BinaryExpression(LexicalInfo.Empty) { Operator = Boo.Lang.Compiler.Ast.BinaryOperatorType.Assign, Left = new ReferenceExpression(LexicalInfo.Empty) { Name = @"done" }, Right = new Boo.Lang.Compiler.Ast.MemberReferenceExpression(LexicalInfo.Empty) { Name = @"isDone", Target = new ReferenceExpression(LexicalInfo.Empty) { Name = @"www" } } }),
						Statement.Lift(new IfStatement(LexicalInfo.Empty) {
							Condition = new Boo.Lang.Compiler.Ast.BinaryExpression(LexicalInfo.Empty) { Operator = Boo.Lang.Compiler.Ast.BinaryOperatorType.And, Left = new ReferenceExpression(LexicalInfo.Empty) { Name = @"done" }, Right = new Boo.Lang.Compiler.Ast.BinaryExpression(LexicalInfo.Empty) { Operator = Boo.Lang.Compiler.Ast.BinaryOperatorType.Inequality, Left = new Boo.Lang.Compiler.Ast.MemberReferenceExpression(LexicalInfo.Empty) { Name = @"error", Target = new ReferenceExpression(LexicalInfo.Empty) { Name = @"www" } }, Right = new NullLiteralExpression(LexicalInfo.Empty) } },
							TrueBlock = new Block(LexicalInfo.Empty) { Statements = StatementCollection.FromArray(new Statement[] {
								Statement.Lift(new MethodInvocationExpression(LexicalInfo.Empty) { Target = new ReferenceExpression(LexicalInfo.Empty) { Name = @"Interrept" }, Arguments = ExpressionCollection.FromArray(new Expression[] { new ReferenceExpression(LexicalInfo.Empty) { Name = @"www" }, new MethodInvocationExpression(LexicalInfo.Empty) { Target = new ReferenceExpression(LexicalInfo.Empty) { Name = @"WWWException" }, Arguments = ExpressionCollection.FromArray(new Expression[] { new Boo.Lang.Compiler.Ast.MemberReferenceExpression(LexicalInfo.Empty) { Name = @"error", Target = new ReferenceExpression(LexicalInfo.Empty) { Name = @"www" } }, new ReferenceExpression(LexicalInfo.Empty) { Name = @"url" } }) }, new ReferenceExpression(LexicalInfo.Empty) { Name = @"callback" } }) }),
								Statement.Lift(new ReturnStatement(LexicalInfo.Empty)) }) },
							FalseBlock = new Block(LexicalInfo.Empty) { Statements = StatementCollection.FromArray(new Statement[] {
								Statement.Lift(new IfStatement(LexicalInfo.Empty) {
									Condition = new UnaryExpression(LexicalInfo.Empty) { Operator = Boo.Lang.Compiler.Ast.UnaryOperatorType.LogicalNot, Operand = new ReferenceExpression(LexicalInfo.Empty) { Name = @"done" } },
									TrueBlock = new Block(LexicalInfo.Empty) { Statements = StatementCollection.FromArray(new Statement[] {
										Statement.Lift(new IfStatement(LexicalInfo.Empty) {
											Condition = new Boo.Lang.Compiler.Ast.BinaryExpression(LexicalInfo.Empty) { Operator = Boo.Lang.Compiler.Ast.BinaryOperatorType.Inequality, Left = new ReferenceExpression(LexicalInfo.Empty) { Name = @"lastprogress" }, Right = new Boo.Lang.Compiler.Ast.MemberReferenceExpression(LexicalInfo.Empty) { Name = @"progress", Target = new ReferenceExpression(LexicalInfo.Empty) { Name = @"www" } } },
											TrueBlock = new Block(LexicalInfo.Empty) { Statements = StatementCollection.FromArray(new Statement[] {
												Statement.Lift(new Boo.Lang.Compiler.Ast.BinaryExpression(LexicalInfo.Empty) { Operator = Boo.Lang.Compiler.Ast.BinaryOperatorType.Assign, Left = new ReferenceExpression(LexicalInfo.Empty) { Name = @"lastprogressTime" }, Right = new Boo.Lang.Compiler.Ast.MemberReferenceExpression(LexicalInfo.Empty) { Name = @"Now", Target = new ReferenceExpression(LexicalInfo.Empty) { Name = @"DateTime" } } }),
												Statement.Lift(new Boo.Lang.Compiler.Ast.BinaryExpression(LexicalInfo.Empty) { Operator = Boo.Lang.Compiler.Ast.BinaryOperatorType.Assign, Left = new ReferenceExpression(LexicalInfo.Empty) { Name = @"lastprogress" }, Right = new Boo.Lang.Compiler.Ast.MemberReferenceExpression(LexicalInfo.Empty) { Name = @"progress", Target = new ReferenceExpression(LexicalInfo.Empty) { Name = @"www" } } }) }) } }),
										Statement.Lift(new IfStatement(LexicalInfo.Empty) {
											Condition = new Boo.Lang.Compiler.Ast.BinaryExpression(LexicalInfo.Empty) { Operator = Boo.Lang.Compiler.Ast.BinaryOperatorType.LessThan, Left = new ReferenceExpression(LexicalInfo.Empty) { Name = @"TimeOutSpan" }, Right = new Boo.Lang.Compiler.Ast.BinaryExpression(LexicalInfo.Empty) { Operator = Boo.Lang.Compiler.Ast.BinaryOperatorType.Subtraction, Left = new Boo.Lang.Compiler.Ast.MemberReferenceExpression(LexicalInfo.Empty) { Name = @"Now", Target = new ReferenceExpression(LexicalInfo.Empty) { Name = @"DateTime" } }, Right = new ReferenceExpression(LexicalInfo.Empty) { Name = @"lastprogressTime" } } },
											TrueBlock = new Block(LexicalInfo.Empty) { Statements = StatementCollection.FromArray(new Statement[] {
												Statement.Lift(new MethodInvocationExpression(LexicalInfo.Empty) { Target = new ReferenceExpression(LexicalInfo.Empty) { Name = @"Interrept" }, Arguments = ExpressionCollection.FromArray(new Expression[] { new ReferenceExpression(LexicalInfo.Empty) { Name = @"www" }, new MethodInvocationExpression(LexicalInfo.Empty) { Target = new ReferenceExpression(LexicalInfo.Empty) { Name = @"TimeoutException" }, Arguments = ExpressionCollection.FromArray(new Expression[] { new StringLiteralExpression(LexicalInfo.Empty) { Value = @"タイムアウトが発生しました" }, new ReferenceExpression(LexicalInfo.Empty) { Name = @"url" }, new ReferenceExpression(LexicalInfo.Empty) { Name = @"startTime" }, new Boo.Lang.Compiler.Ast.MemberReferenceExpression(LexicalInfo.Empty) { Name = @"Now", Target = new ReferenceExpression(LexicalInfo.Empty) { Name = @"DateTime" } } }) }, new ReferenceExpression(LexicalInfo.Empty) { Name = @"callback" } }) }),
												Statement.Lift(new ReturnStatement(LexicalInfo.Empty)) }) },
											FalseBlock = new Block(LexicalInfo.Empty) { Statements = StatementCollection.FromArray(new Statement[] {
												Statement.Lift(new IfStatement(LexicalInfo.Empty) {
													Condition = new ReferenceExpression(LexicalInfo.Empty) { Name = @"cancel" },
													TrueBlock = new Block(LexicalInfo.Empty) { Statements = StatementCollection.FromArray(new Statement[] {
														Statement.Lift(new MethodInvocationExpression(LexicalInfo.Empty) { Target = new ReferenceExpression(LexicalInfo.Empty) { Name = @"Interrept" }, Arguments = ExpressionCollection.FromArray(new Expression[] { new ReferenceExpression(LexicalInfo.Empty) { Name = @"www" }, new MethodInvocationExpression(LexicalInfo.Empty) { Target = new ReferenceExpression(LexicalInfo.Empty) { Name = @"CancelException" }, Arguments = ExpressionCollection.FromArray(new Expression[] { new StringLiteralExpression(LexicalInfo.Empty) { Value = @"キャンセルされました" }, new ReferenceExpression(LexicalInfo.Empty) { Name = @"url" } }) }, new ReferenceExpression(LexicalInfo.Empty) { Name = @"callback" } }) }),
														Statement.Lift(new ReturnStatement(LexicalInfo.Empty)) }) } }) }) } }) }) } }) }) } }),
						Statement.Lift(new IfStatement(LexicalInfo.Empty) { Condition = new ReferenceExpression(LexicalInfo.Empty) { Name = @"done" }, TrueBlock = new Block(LexicalInfo.Empty) { Statements = StatementCollection.FromArray(new Statement[] { Statement.Lift(new BreakStatement(LexicalInfo.Empty)) }) } }),
						Statement.Lift(new YieldStatement(LexicalInfo.Empty)) }) } }),
				Statement.Lift(new MethodInvocationExpression(LexicalInfo.Empty) { Target = new ReferenceExpression(LexicalInfo.Empty) { Name = @"callback" }, Arguments = ExpressionCollection.FromArray(new Expression[] { new ReferenceExpression(LexicalInfo.Empty) { Name = @"www" }, new NullLiteralExpression(LexicalInfo.Empty) }) }),
				Statement.Lift(new MethodInvocationExpression(LexicalInfo.Empty) { Target = new Boo.Lang.Compiler.Ast.MemberReferenceExpression(LexicalInfo.Empty) { Name = @"Dispose", Target = new ReferenceExpression(LexicalInfo.Empty) { Name = @"www" } } }) }) };
			yield break;
			
		}
				
	}
	
	/// <summary>
	/// The single-statement expansion path gives no code. Any caller that uses it instead of
	/// ExpandGeneratorImpl gets NotImplementedException.
	/// </summary>
	override protected Statement ExpandImpl(MacroStatement ApiCallImpl)
	{
		// The message says the installed Boo is older than the macro syntax this macro uses.
		throw new System.NotImplementedException("Boo installed version is older than the new macro syntax 'ApiCallImpl' is using. Read BOO-1077 for more info.");
	}
}
