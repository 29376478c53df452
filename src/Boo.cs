/*
 * Three compile-time macros rewrite `app_error`, `app_assert` and `assert_fail` statements into
 * small blocks of Boo syntax tree nodes. Each macro first checks the invoked name and argument
 * shape, and throws if either does not match. It then builds a two-statement block: the first
 * statement assigns a generated local, and the second logs or asserts using that local. The
 * yielded block takes the place of the macro statement. None of the macros keep any state between
 * expansions except the last statement they saw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using Quaternion = UnityEngine.Quaternion;
using Vector3 = UnityEngine.Vector3;
using Vector2 = UnityEngine.Vector2;
using Color = UnityEngine.Color;

/// <summary>
/// Expands `app_error msg` into `logmsg = msg.ToString()` followed by `Debug.LogError(logmsg)`, so
/// any expression can be passed as the message and is turned into text before logging.
/// </summary>
[System.Serializable]
    public sealed class App_errorMacro : Boo.Lang.Compiler.LexicalInfoPreservingGeneratorMacro
    {

        /// <summary>
        /// Assigned at the start of each expansion, so after several expansions it holds only the
        /// most recent statement.
        /// </summary>
        private global::Boo.Lang.Compiler.Ast.MacroStatement __macro;

        public App_errorMacro()
        {
        }

        /// <summary>
        /// The context supplies `Context.GetUniqueName` used during expansion; a null context is
        /// rejected immediately rather than failing later inside the generator.
        /// </summary>
        public App_errorMacro(global::Boo.Lang.Compiler.CompilerContext context) : 
                base(context)
        {
            if ((object) context == null) throw new System.ArgumentNullException("context");
        }

        /// <summary>
        /// Yields exactly one node, a block of two statements. The message expression is evaluated
        /// once, by the `ToString` call, and the result is reused through the local.
        /// </summary>
        protected override global::System.Collections.Generic.IEnumerable<global::Boo.Lang.Compiler.Ast.Node> ExpandGeneratorImpl(global::Boo.Lang.Compiler.Ast.MacroStatement app_error)
        {
            if ((object) app_error == null) throw new global::System.ArgumentNullException("app_error");
            __macro = app_error;
            // The shape must match exactly: one argument, and it must be an expression. For
            // example, `app_error "x", y` has two arguments and is rejected with the exception
            // below.
            if (!(app_error.Name == "app_error") || 1 != app_error.Arguments.Count || !(app_error.Arguments[0] is global::Boo.Lang.Compiler.Ast.Expression))
            {
                throw new global::System.Exception("`app_error` macro invocation argument(s) did not match definition: `app_error((msg as Boo.Lang.Compiler.Ast.Expression))`");
            }
            global::Boo.Lang.Compiler.Ast.Expression msg = app_error.Arguments[0];
            // The name is generated from the macro and variable names, so two `app_error` uses in
            // one method get distinct locals instead of sharing one.
            global::Boo.Lang.Compiler.Ast.ReferenceExpression logmsg = new global::Boo.Lang.Compiler.Ast.ReferenceExpression(Context.GetUniqueName(new string[] {"app_error", "logmsg"}));
            // Statements are built with empty lexical info; the macro base class is left to attach
            // source positions to the result.
            global::Boo.Lang.Compiler.Ast.Block block = new global::Boo.Lang.Compiler.Ast.Block(global::Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
            global::Boo.Lang.Compiler.Ast.Statement[] statements = new global::Boo.Lang.Compiler.Ast.Statement[2];

            // Builds the assignment `logmsg = msg.ToString()` as a binary expression with the
            // `Assign` operator.
            global::Boo.Lang.Compiler.Ast.BinaryExpression assignment = new global::Boo.Lang.Compiler.Ast.BinaryExpression(global::Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
            assignment.Operator = global::Boo.Lang.Compiler.Ast.BinaryOperatorType.Assign;
            assignment.Left = global::Boo.Lang.Compiler.Ast.Expression.Lift(logmsg);
            global::Boo.Lang.Compiler.Ast.MethodInvocationExpression toStringCall = new global::Boo.Lang.Compiler.Ast.MethodInvocationExpression(global::Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
            global::Boo.Lang.Compiler.Ast.MemberReferenceExpression toStringMember = new global::Boo.Lang.Compiler.Ast.MemberReferenceExpression(global::Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
            toStringMember.Name = "ToString";
            toStringMember.Target = global::Boo.Lang.Compiler.Ast.Expression.Lift(msg);
            toStringCall.Target = toStringMember;
            assignment.Right = toStringCall;
            statements[0] = global::Boo.Lang.Compiler.Ast.Statement.Lift(assignment);

            global::Boo.Lang.Compiler.Ast.MethodInvocationExpression logErrorCall = new global::Boo.Lang.Compiler.Ast.MethodInvocationExpression(global::Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
            global::Boo.Lang.Compiler.Ast.MemberReferenceExpression logErrorMember = new global::Boo.Lang.Compiler.Ast.MemberReferenceExpression(global::Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
            logErrorMember.Name = "LogError";
            // `Debug` is a bare name with no binding here, so it is resolved in the scope where
            // the macro is used; that scope must make a `Debug` type with `LogError` visible.
            global::Boo.Lang.Compiler.Ast.ReferenceExpression debugReference = new global::Boo.Lang.Compiler.Ast.ReferenceExpression(global::Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
            debugReference.Name = "Debug";
            logErrorMember.Target = debugReference;
            logErrorCall.Target = logErrorMember;
            // The local is passed rather than `msg` itself, so the message expression is not
            // evaluated a second time.
            logErrorCall.Arguments = global::Boo.Lang.Compiler.Ast.ExpressionCollection.FromArray(new global::Boo.Lang.Compiler.Ast.Expression[] {global::Boo.Lang.Compiler.Ast.Expression.Lift(logmsg)});
            statements[1] = global::Boo.Lang.Compiler.Ast.Statement.Lift(logErrorCall);

            // Order matters: the assignment must come before the call that reads the local.
            block.Statements = global::Boo.Lang.Compiler.Ast.StatementCollection.FromArray(statements);
            yield return block;
        }

        /// <summary>
        /// Only the generator form is supported; any caller of this single-statement path gets an
        /// exception naming the macro.
        /// </summary>
        protected override global::Boo.Lang.Compiler.Ast.Statement ExpandImpl(global::Boo.Lang.Compiler.Ast.MacroStatement app_error)
        {
            throw new global::System.NotImplementedException ("Boo installed version is older than the new macro syntax 'app_error' is using. Read BOO-1077 for more info.");
        }
    }

/// <summary>
/// Expands `app_assert expr, msg` into `logmsg = msg.ToString()` followed by a nested `assert expr,
/// logmsg` statement.
/// </summary>
[global::System.Serializable]
    public sealed class App_assertMacro : global::Boo.Lang.Compiler.LexicalInfoPreservingGeneratorMacro
    {

        private global::Boo.Lang.Compiler.Ast.MacroStatement __macro;

        public App_assertMacro()
        {
        }

        public App_assertMacro(global::Boo.Lang.Compiler.CompilerContext context) : 
                base(context)
        {
            if ((object) context == null) throw new global::System.ArgumentNullException("context");
        }

        protected override global::System.Collections.Generic.IEnumerable<global::Boo.Lang.Compiler.Ast.Node> ExpandGeneratorImpl(global::Boo.Lang.Compiler.Ast.MacroStatement app_assert)
        {
            if ((object) app_assert == null) throw new global::System.ArgumentNullException("app_assert");
            __macro = app_assert;
            // Requires exactly two expression arguments, the condition first and the message
            // second; one argument or three are both rejected.
            if (!(app_assert.Name == "app_assert") || 2 != app_assert.Arguments.Count || !(app_assert.Arguments[0] is global::Boo.Lang.Compiler.Ast.Expression) || !(app_assert.Arguments[1] is global::Boo.Lang.Compiler.Ast.Expression))
            {
                throw new global::System.Exception("`app_assert` macro invocation argument(s) did not match definition: `app_assert((expr as Boo.Lang.Compiler.Ast.Expression), (msg as Boo.Lang.Compiler.Ast.Expression))`");
            }
            global::Boo.Lang.Compiler.Ast.Expression expr = app_assert.Arguments[0];
            global::Boo.Lang.Compiler.Ast.Expression msg = app_assert.Arguments[1];
            // Uses its own name prefix, so its locals are kept apart from the ones `app_error`
            // generates.
            global::Boo.Lang.Compiler.Ast.ReferenceExpression logmsg = new global::Boo.Lang.Compiler.Ast.ReferenceExpression(Context.GetUniqueName(new string[] {"app_assert", "logmsg"}));
            global::Boo.Lang.Compiler.Ast.Block block = new global::Boo.Lang.Compiler.Ast.Block(global::Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
            global::Boo.Lang.Compiler.Ast.Statement[] statements = new global::Boo.Lang.Compiler.Ast.Statement[2];

            // The message is converted to text before the condition is checked. This means `msg`
            // runs even when `expr` is true, and any side effects or exceptions in
            // `msg.ToString()` happen on every pass.
            global::Boo.Lang.Compiler.Ast.BinaryExpression assignment = new global::Boo.Lang.Compiler.Ast.BinaryExpression(global::Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
            assignment.Operator = global::Boo.Lang.Compiler.Ast.BinaryOperatorType.Assign;
            assignment.Left = global::Boo.Lang.Compiler.Ast.Expression.Lift(logmsg);
            global::Boo.Lang.Compiler.Ast.MethodInvocationExpression toStringCall = new global::Boo.Lang.Compiler.Ast.MethodInvocationExpression(global::Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
            global::Boo.Lang.Compiler.Ast.MemberReferenceExpression toStringMember = new global::Boo.Lang.Compiler.Ast.MemberReferenceExpression(global::Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
            toStringMember.Name = "ToString";
            toStringMember.Target = global::Boo.Lang.Compiler.Ast.Expression.Lift(msg);
            toStringCall.Target = toStringMember;
            assignment.Right = toStringCall;
            statements[0] = global::Boo.Lang.Compiler.Ast.Statement.Lift(assignment);

            // The assert is built as a macro statement rather than a call, so it is expanded in
            // turn by whatever `assert` macro is in scope where this block lands.
            global::Boo.Lang.Compiler.Ast.MacroStatement assertStatement = new global::Boo.Lang.Compiler.Ast.MacroStatement(global::Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
            assertStatement.Name = "assert";
            assertStatement.Arguments = global::Boo.Lang.Compiler.Ast.ExpressionCollection.FromArray(new global::Boo.Lang.Compiler.Ast.Expression[] {global::Boo.Lang.Compiler.Ast.Expression.Lift(expr), global::Boo.Lang.Compiler.Ast.Expression.Lift(logmsg)});
            // Gives the nested macro statement an empty body, so it carries only its two
            // arguments.
            assertStatement.Body = new global::Boo.Lang.Compiler.Ast.Block(global::Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
            statements[1] = global::Boo.Lang.Compiler.Ast.Statement.Lift(assertStatement);

            block.Statements = global::Boo.Lang.Compiler.Ast.StatementCollection.FromArray(statements);
            // One block is yielded, holding the assignment and then the assert.
            yield return block;
        }

        protected override global::Boo.Lang.Compiler.Ast.Statement ExpandImpl(global::Boo.Lang.Compiler.Ast.MacroStatement app_assert)
        {
            throw new global::System.NotImplementedException ("Boo installed version is older than the new macro syntax 'app_assert' is using. Read BOO-1077 for more info.");
        }
    }

/// <summary>
/// Expands `assert_fail msg` into `fail = false` followed by `assert fail, msg`, producing an
/// assertion whose condition is always false.
/// </summary>
[global::System.Serializable]
    public sealed class Assert_failMacro : global::Boo.Lang.Compiler.LexicalInfoPreservingGeneratorMacro
    {

        private global::Boo.Lang.Compiler.Ast.MacroStatement __macro;

        public Assert_failMacro()
        {
        }

        public Assert_failMacro(global::Boo.Lang.Compiler.CompilerContext context) : 
                base(context)
        {
            if ((object) context == null) throw new global::System.ArgumentNullException("context");
        }

        protected override global::System.Collections.Generic.IEnumerable<global::Boo.Lang.Compiler.Ast.Node> ExpandGeneratorImpl(global::Boo.Lang.Compiler.Ast.MacroStatement assert_fail)
        {
            if ((object) assert_fail == null) throw new global::System.ArgumentNullException("assert_fail");
            __macro = assert_fail;
            // Accepts exactly one expression argument, the message. Unlike the other two macros,
            // no condition is taken.
            if (!(assert_fail.Name == "assert_fail") || 1 != assert_fail.Arguments.Count || !(assert_fail.Arguments[0] is global::Boo.Lang.Compiler.Ast.Expression))
            {
                throw new global::System.Exception("`assert_fail` macro invocation argument(s) did not match definition: `assert_fail((msg as Boo.Lang.Compiler.Ast.Expression))`");
            }
            global::Boo.Lang.Compiler.Ast.Expression msg = assert_fail.Arguments[0];
            // The generated local holds the constant condition, and its unique name keeps repeated
            // uses in one method from clashing.
            global::Boo.Lang.Compiler.Ast.ReferenceExpression fail = new global::Boo.Lang.Compiler.Ast.ReferenceExpression(Context.GetUniqueName(new string[] {"assert_fail", "fail"}));
            global::Boo.Lang.Compiler.Ast.Block block = new global::Boo.Lang.Compiler.Ast.Block(global::Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
            global::Boo.Lang.Compiler.Ast.Statement[] statements = new global::Boo.Lang.Compiler.Ast.Statement[2];

            global::Boo.Lang.Compiler.Ast.BinaryExpression assignment = new global::Boo.Lang.Compiler.Ast.BinaryExpression(global::Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
            assignment.Operator = global::Boo.Lang.Compiler.Ast.BinaryOperatorType.Assign;
            assignment.Left = global::Boo.Lang.Compiler.Ast.Expression.Lift(fail);
            // The right-hand side is the literal `false`, so the assert below fails every time
            // this point is reached.
            global::Boo.Lang.Compiler.Ast.BoolLiteralExpression falseLiteral = new global::Boo.Lang.Compiler.Ast.BoolLiteralExpression(global::Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
            falseLiteral.Value = false;
            assignment.Right = falseLiteral;
            statements[0] = global::Boo.Lang.Compiler.Ast.Statement.Lift(assignment);

            global::Boo.Lang.Compiler.Ast.MacroStatement assertStatement = new global::Boo.Lang.Compiler.Ast.MacroStatement(global::Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
            assertStatement.Name = "assert";
            // Here `msg` is passed through unchanged, without a `ToString` call. It is evaluated
            // only by the nested assert, not before it as in `app_assert`.
            assertStatement.Arguments = global::Boo.Lang.Compiler.Ast.ExpressionCollection.FromArray(new global::Boo.Lang.Compiler.Ast.Expression[] {global::Boo.Lang.Compiler.Ast.Expression.Lift(fail), global::Boo.Lang.Compiler.Ast.Expression.Lift(msg)});
            assertStatement.Body = new global::Boo.Lang.Compiler.Ast.Block(global::Boo.Lang.Compiler.Ast.LexicalInfo.Empty);
            statements[1] = global::Boo.Lang.Compiler.Ast.Statement.Lift(assertStatement);

            block.Statements = global::Boo.Lang.Compiler.Ast.StatementCollection.FromArray(statements);
            // The block's order puts the assignment first, so `fail` is set before the assert
            // reads it.
            yield return block;
        }

        /// <summary>
        /// As with the other macros, this older expansion path always throws, so the generator
        /// above is the only working path.
        /// </summary>
        protected override global::Boo.Lang.Compiler.Ast.Statement ExpandImpl(global::Boo.Lang.Compiler.Ast.MacroStatement assert_fail)
        {
            throw new global::System.NotImplementedException ("Boo installed version is older than the new macro syntax 'assert_fail' is using. Read BOO-1077 for more info.");
        }
    }
