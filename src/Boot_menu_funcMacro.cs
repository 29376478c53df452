/*
 * Boo compiler macro behind boot_menu_func "Name": body. Each expansion yields one protected
 * method with a unique generated name and the macro's body as its block. The method also gets a
 * BootMenuItem attribute whose Name is the given string and whose Index comes from a static
 * counter shared by every expansion in the process, so menu order follows expansion order.
 */
using System;
using System.Collections.Generic;
using Boo.Lang.Compiler;
using Boo.Lang.Compiler.Ast;

[Serializable]
public sealed class Boot_menu_funcMacro : LexicalInfoPreservingGeneratorMacro
{
	private MacroStatement _macro;

	[NonSerialized]
	private static int prio = 1;

	public Boot_menu_funcMacro()
	{
	}

	public Boot_menu_funcMacro(CompilerContext context) : base(context)
	{
		if (context == null)
		{
			throw new ArgumentNullException("context");
		}
	}

	protected override IEnumerable<Node> ExpandGeneratorImpl(MacroStatement boot_menu_func)
	{
		if (boot_menu_func == null)
		{
			throw new ArgumentNullException("boot_menu_func");
		}
		this._macro = boot_menu_func;
		StringLiteralExpression parameterName = null;
		// The invocation must be named boot_menu_func and have exactly one argument that is a
		// string literal; anything else, such as two arguments or a variable, reaches the
		// exception.
		if (boot_menu_func.Name == "boot_menu_func" && boot_menu_func.Arguments.Count == 1)
		{
			parameterName = boot_menu_func.Arguments[0] as StringLiteralExpression;
		}
		if (parameterName == null)
		{
			throw new Exception("`boot_menu_func` macro invocation argument(s) did not match definition: `boot_menu_func((n as Boo.Lang.Compiler.Ast.StringLiteralExpression))`");
		}
		// GetUniqueName keeps several boot_menu_func blocks in one class from colliding on method
		// name.
		string functionName = this.Context.GetUniqueName("boot_menu_func");

		Method method = new Method(LexicalInfo.Empty);
		method.Modifiers = TypeMemberModifiers.Protected;

		Boo.Lang.Compiler.Ast.Attribute attribute = new Boo.Lang.Compiler.Ast.Attribute(LexicalInfo.Empty);
		attribute.Name = "BootMenuItem";

		ExpressionPair namePair = new ExpressionPair(LexicalInfo.Empty);
		ReferenceExpression nameReference = new ReferenceExpression(LexicalInfo.Empty);
		nameReference.Name = "Name";
		namePair.First = nameReference;
		namePair.Second = Expression.Lift(parameterName);

		ExpressionPair indexPair = new ExpressionPair(LexicalInfo.Empty);
		ReferenceExpression indexReference = new ReferenceExpression(LexicalInfo.Empty);
		indexReference.Name = "Index";
		indexPair.First = indexReference;
		// prio is incremented before use: it starts at 1, so the first expansion gets Index 2, the
		// next 3, and so on; checked arithmetic throws on overflow instead of wrapping.
		indexPair.Second = Expression.Lift(Boot_menu_funcMacro.prio = checked(Boot_menu_funcMacro.prio + 1));

		attribute.NamedArguments = ExpressionPairCollection.FromArray(new ExpressionPair[] { namePair, indexPair });
		method.Attributes = AttributeCollection.FromArray(new Boo.Lang.Compiler.Ast.Attribute[] { attribute });

		Block block = new Block(LexicalInfo.Empty);
		// The macro body is lifted to a statement and becomes the single statement of the new
		// method's block.
		block.Statements = StatementCollection.FromArray(new Statement[]
		{
			Statement.Lift(Statement.Lift(boot_menu_func.Body))
		});
		method.Body = block;
		method.Name = functionName;
		yield return method;
	}

	protected override Statement ExpandImpl(MacroStatement boot_menu_func)
	{
		// Only ExpandGeneratorImpl builds nodes; this overload always throws.
		throw new NotImplementedException("Boo installed version is older than the new macro syntax 'boot_menu_func' is using. Read BOO-1077 for more info.");
	}
}
