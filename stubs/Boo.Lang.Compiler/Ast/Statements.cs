// Stand-ins for the Boo compiler's statement nodes (Boo.Lang.Compiler.Ast) that the game's macros build
// and read (MacroStatement {Name, Arguments, Body}), plus Statement.Lift.
namespace Boo.Lang.Compiler.Ast
{
	public abstract class Statement : Node
	{
		protected Statement(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public static Statement Lift(Statement node)
		{
			return Clone(node);
		}

		public static Statement Lift(Block node)
		{
			return Clone(node);
		}

		// An expression used as a statement (an assignment or a call).
		public static Statement Lift(Expression node)
		{
			return node == null ? null : new ExpressionStatement(LexicalInfo.Empty) { Expression = Clone(node) };
		}
	}

	public class ExpressionStatement : Statement
	{
		public ExpressionStatement(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public Expression Expression { get; set; }
	}

	public class Block : Statement
	{
		public Block(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public StatementCollection Statements { get; set; } = new StatementCollection();
	}

	// A use of a macro keyword in Boo source: `name arg1, arg2:` followed by an indented body.
	public class MacroStatement : Statement
	{
		public MacroStatement(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public string Name { get; set; }
		public ExpressionCollection Arguments { get; set; } = new ExpressionCollection();
		public Block Body { get; set; } = new Block(LexicalInfo.Empty);
	}

	public class IfStatement : Statement
	{
		public IfStatement(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public Expression Condition { get; set; }
		public Block TrueBlock { get; set; }
		public Block FalseBlock { get; set; }
	}

	public class WhileStatement : Statement
	{
		public WhileStatement(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public Expression Condition { get; set; }
		public Block Block { get; set; }
	}

	public class ReturnStatement : Statement
	{
		public ReturnStatement(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public Expression Expression { get; set; }
	}

	public class BreakStatement : Statement
	{
		public BreakStatement(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}
	}

	// A bare `yield` (gives control back for one step).
	public class YieldStatement : Statement
	{
		public YieldStatement(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}
	}

	// A local declared with its first value: `name = initializer`.
	public class DeclarationStatement : Statement
	{
		public DeclarationStatement(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public Declaration Declaration { get; set; }
		public Expression Initializer { get; set; }
	}

	public class Declaration : Node
	{
		public Declaration(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public string Name { get; set; }
	}
}
