/*
 * Defines two Boo compiler macros that each rewrite a one-argument macro statement into a block of
 * two statements. The first statement assigns the argument's ToString() result to a freshly named
 * variable. The second passes that variable to Debug.Log for app_log, or to Debug.LogWarning for
 * app_warning. Each class expands only through its generator override. The two classes differ only
 * in the macro name they check and the member they call, so a change to one usually needs the same
 * change in the other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using Boo.Lang.Compiler;
using Boo.Lang.Compiler.Ast;

[System.Serializable]
public sealed class App_logMacro : Boo.Lang.Compiler.LexicalInfoPreservingGeneratorMacro{
	
	/// <summary>
	/// Set to the macro statement at the start of each expansion.
	/// </summary>
	private Boo.Lang.Compiler.Ast.MacroStatement __macro;
	public App_logMacro(){
	}
	
	/// <summary>
	/// The base constructor has already received the context by the time this null check runs.
	/// </summary>
	public App_logMacro( Boo.Lang.Compiler.CompilerContext context ) : base( context ){
		if( context == null ) throw new System.ArgumentNullException( "context" );
	}
	
	/// <summary>
	/// Because this is an iterator, none of the body runs until the returned sequence is first
	/// enumerated, including the null check and the mismatch exception. For example, `app_log x`
	/// yields one Block holding `&lt;unique&gt; = x.ToString()` followed by
	/// `Debug.Log(&lt;unique&gt;)`.
	/// </summary>
	protected override System.Collections.Generic.IEnumerable<Boo.Lang.Compiler.Ast.Node> ExpandGeneratorImpl( Boo.Lang.Compiler.Ast.MacroStatement app_log ){
		if( app_log == null ) throw new System.ArgumentNullException( "app_log" );
		__macro = app_log;
		MacroStatement macro = app_log;
		// Only a statement named app_log with exactly one argument matches. Zero or two arguments
		// fall through to the exception below, and since Arguments holds expressions, the `is
		// Expression` test passes for any non-null argument.
		if( macro.Name == "app_log" && macro.Arguments.Count == 1 && macro.Arguments[0] is Expression ) {
			Expression msg = macro.Arguments[0];
			// GetUniqueName builds a fresh name from the two parts, so several app_log uses in one
			// scope do not clash on the temporary variable.
			ReferenceExpression logmsg = new ReferenceExpression( Context.GetUniqueName( new string[] { "app_log", "logmsg" } ) );
			Block block = new Block( LexicalInfo.Empty );

			BinaryExpression assign = new BinaryExpression( LexicalInfo.Empty );
			assign.Operator = BinaryOperatorType.Assign;
			assign.Left = Expression.Lift( logmsg );
			MethodInvocationExpression toStringCall = new MethodInvocationExpression( LexicalInfo.Empty );
			MemberReferenceExpression toStringRef = new MemberReferenceExpression( LexicalInfo.Empty );
			toStringRef.Name = "ToString";
			// The argument expression is evaluated once, here, and only its string form is kept;
			// the log call reads the variable instead of re-evaluating the argument.
			toStringRef.Target = Expression.Lift( msg );
			toStringCall.Target = toStringRef;
			assign.Right = toStringCall;

			MethodInvocationExpression logCall = new MethodInvocationExpression( LexicalInfo.Empty );
			MemberReferenceExpression logRef = new MemberReferenceExpression( LexicalInfo.Empty );
			logRef.Name = "Log";
			ReferenceExpression debugRef = new ReferenceExpression( LexicalInfo.Empty );
			debugRef.Name = "Debug";
			logRef.Target = debugRef;
			logCall.Target = logRef;
			// The call target is the bare name Debug, which the compiler resolves later against
			// whatever is in scope where the macro is used.
			logCall.Arguments = ExpressionCollection.FromArray( new Expression[] { Expression.Lift( logmsg ) } );

			// The assignment must come first, because the call that follows reads the variable it
			// sets.
			block.Statements = StatementCollection.FromArray( new Statement[] {
				Statement.Lift( assign ),
				Statement.Lift( logCall )
			} );
			// Exactly one node is produced, and yield break ends the sequence before the exception
			// below can be reached.
			yield return block;
			yield break;
		}
		throw new System.Exception( "`app_log` macro invocation argument(s) did not match "+ "definition: `app_log((msg as Boo.Lang.Compiler.Ast.Expression))`" );
	}
	
	/// <summary>
	/// Always throws, so this macro can only be expanded through the generator path above.
	/// </summary>
	protected override Boo.Lang.Compiler.Ast.Statement ExpandImpl( Boo.Lang.Compiler.Ast.MacroStatement app_log ){
		throw new System.NotImplementedException( "Boo installed version is older than the new macro syntax "+ "'app_log' is using. Read BOO-1077 for more info." );
	}
}

[System.Serializable]
public sealed class App_warningMacro : Boo.Lang.Compiler.LexicalInfoPreservingGeneratorMacro{
	
	private Boo.Lang.Compiler.Ast.MacroStatement __macro;
	public App_warningMacro(){
	}
	
	public App_warningMacro( Boo.Lang.Compiler.CompilerContext context ) : base( context ){
		if( context == null ) throw new System.ArgumentNullException( "context" );
	}
	
	/// <summary>
	/// Same expansion as in App_logMacro, except that the name checked and the prefix of the
	/// temporary's name are app_warning.
	/// </summary>
	protected override System.Collections.Generic.IEnumerable<Boo.Lang.Compiler.Ast.Node> ExpandGeneratorImpl( Boo.Lang.Compiler.Ast.MacroStatement app_warning ){
		if( app_warning == null ) throw new System.ArgumentNullException( "app_warning" );
		__macro = app_warning;
		MacroStatement macro = app_warning;
		if( macro.Name == "app_warning" && macro.Arguments.Count == 1 && macro.Arguments[0] is Expression ) {
			Expression msg = macro.Arguments[0];
			ReferenceExpression logmsg = new ReferenceExpression( Context.GetUniqueName( new string[] { "app_warning", "logmsg" } ) );
			Block block = new Block( LexicalInfo.Empty );

			BinaryExpression assign = new BinaryExpression( LexicalInfo.Empty );
			assign.Operator = BinaryOperatorType.Assign;
			assign.Left = Expression.Lift( logmsg );
			MethodInvocationExpression toStringCall = new MethodInvocationExpression( LexicalInfo.Empty );
			MemberReferenceExpression toStringRef = new MemberReferenceExpression( LexicalInfo.Empty );
			toStringRef.Name = "ToString";
			toStringRef.Target = Expression.Lift( msg );
			toStringCall.Target = toStringRef;
			assign.Right = toStringCall;

			MethodInvocationExpression warningCall = new MethodInvocationExpression( LexicalInfo.Empty );
			MemberReferenceExpression warningRef = new MemberReferenceExpression( LexicalInfo.Empty );
			// Apart from the checked name, this is the only difference from app_log: the block
			// calls Debug.LogWarning instead of Debug.Log.
			warningRef.Name = "LogWarning";
			ReferenceExpression debugRef = new ReferenceExpression( LexicalInfo.Empty );
			debugRef.Name = "Debug";
			warningRef.Target = debugRef;
			warningCall.Target = warningRef;
			warningCall.Arguments = ExpressionCollection.FromArray( new Expression[] { Expression.Lift( logmsg ) } );

			block.Statements = StatementCollection.FromArray( new Statement[] {
				Statement.Lift( assign ),
				Statement.Lift( warningCall )
			} );
			yield return block;
			yield break;
		}
		throw new System.Exception( "`app_warning` macro invocation argument(s) did not match "+ "definition: `app_warning((msg as Boo.Lang.Compiler.Ast.Expression))`" );
	}
	
	protected override Boo.Lang.Compiler.Ast.Statement ExpandImpl( Boo.Lang.Compiler.Ast.MacroStatement app_warning ){
		throw new System.NotImplementedException( "Boo installed version is older than the new macro syntax "+ "'app_warning' is using. Read BOO-1077 for more info." );
	}
}
