// Stand-ins for the Boo compiler's expression nodes (Boo.Lang.Compiler.Ast) that the game's macros build:
// plain holders of what the macros set, plus Expression.Lift for quasi-quoted values.
namespace Boo.Lang.Compiler.Ast
{
	/// <summary>
	/// Boo's own enum has many more operators (addition, multiplication, or, further comparisons
	/// and others); this stub keeps six, so code naming any other does not compile against it.
	/// </summary>
	public enum BinaryOperatorType { Assign, Equality, Inequality, And, LessThan, Subtraction }

	/// <summary>
	/// Boo also has negation, increment and other unary operators; here LogicalNot is the only one.
	/// </summary>
	public enum UnaryOperatorType { LogicalNot }

	public abstract class Expression : Node
	{
		protected Expression(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		// A spliced expression goes in as a copy, so one node never sits in two places of the tree.
		public static Expression Lift(Expression node)
		{
			return Clone(node);
		}

		public static Expression Lift(string value)
		{
			return new StringLiteralExpression(LexicalInfo.Empty) { Value = value };
		}

		public static Expression Lift(int value)
		{
			return new IntegerLiteralExpression(LexicalInfo.Empty) { Value = value };
		}
	}

	public class ReferenceExpression : Expression
	{
		public ReferenceExpression(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public ReferenceExpression(string name) : base(LexicalInfo.Empty)
		{
			Name = name;
		}

		public string Name { get; set; }
	}

	public class MemberReferenceExpression : ReferenceExpression
	{
		public MemberReferenceExpression(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public Expression Target { get; set; }
	}

	public class MethodInvocationExpression : Expression
	{
		public MethodInvocationExpression(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public Expression Target { get; set; }
		public ExpressionCollection Arguments { get; set; } = new ExpressionCollection();
	}

	public class BinaryExpression : Expression
	{
		public BinaryExpression(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public BinaryOperatorType Operator { get; set; }
		public Expression Left { get; set; }
		public Expression Right { get; set; }
	}

	public class UnaryExpression : Expression
	{
		public UnaryExpression(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public UnaryOperatorType Operator { get; set; }
		public Expression Operand { get; set; }
	}

	public class TryCastExpression : Expression
	{
		public TryCastExpression(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public Expression Target { get; set; }
		public TypeReference Type { get; set; }
	}

	// A closure: { param as Type | statements }.
	public class BlockExpression : Expression
	{
		public BlockExpression(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public ParameterDeclarationCollection Parameters { get; set; } = new ParameterDeclarationCollection();
		public Block Body { get; set; }
	}

	public abstract class LiteralExpression : Expression
	{
		protected LiteralExpression(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}
	}

	public class StringLiteralExpression : LiteralExpression
	{
		public StringLiteralExpression(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public string Value { get; set; }
	}

	public class BoolLiteralExpression : LiteralExpression
	{
		public BoolLiteralExpression(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public bool Value { get; set; }
	}

	// Made by Expression.Lift(int).
	public class IntegerLiteralExpression : LiteralExpression
	{
		public IntegerLiteralExpression(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public long Value { get; set; }
	}

	public class NullLiteralExpression : LiteralExpression
	{
		public NullLiteralExpression(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}
	}
}
