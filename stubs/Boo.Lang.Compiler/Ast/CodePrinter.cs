// Part of the Boo compiler AST stand-in (Boo.Lang.Compiler.Ast): prints a node as Boo source, which is
// what a node's ToString gives (the game's gadget_singleton macro puts it into its MatchError message).
using System.Collections.Generic;
using System.Text;

namespace Boo.Lang.Compiler.Ast
{
	internal sealed class CodePrinter
	{
		readonly StringBuilder text = new StringBuilder();
		int indent;

		public static string Print(Node node)
		{
			CodePrinter p = new CodePrinter();
			p.Write(node);
			return p.text.ToString().TrimEnd('\n');
		}

		void Line(string s)
		{
			text.Append(' ', 4 * indent).Append(s).Append('\n');
		}

		void Write(Node node)
		{
			if (node is Statement || node is TypeMember)
				WriteStatement(node);
			else
				text.Append(Expr(node));
		}

		void Body(Block block)
		{
			indent++;
			if (block == null || block.Statements.Count == 0)
				Line("pass");
			else
				WriteStatement(block);
			indent--;
		}

		void WriteStatement(Node node)
		{
			if (node is Block)
			{
				foreach (Statement s in ((Block)node).Statements)
					WriteStatement(s);
			}
			else if (node is MacroStatement)
			{
				MacroStatement m = (MacroStatement)node;
				string head = m.Name + (m.Arguments.Count > 0 ? " " + List(m.Arguments) : "");
				if (m.Body != null && m.Body.Statements.Count > 0)
				{
					Line(head + ":");
					Body(m.Body);
				}
				else
					Line(head);
			}
			else if (node is IfStatement)
			{
				IfStatement s = (IfStatement)node;
				Line("if " + Expr(s.Condition) + ":");
				Body(s.TrueBlock);
				if (s.FalseBlock != null)
				{
					Line("else:");
					Body(s.FalseBlock);
				}
			}
			else if (node is WhileStatement)
			{
				WhileStatement s = (WhileStatement)node;
				Line("while " + Expr(s.Condition) + ":");
				Body(s.Block);
			}
			else if (node is ReturnStatement)
				Line(((ReturnStatement)node).Expression == null ? "return" : "return " + Expr(((ReturnStatement)node).Expression));
			else if (node is BreakStatement)
				Line("break");
			else if (node is YieldStatement)
				Line("yield");
			else if (node is ExpressionStatement)
				Line(Expr(((ExpressionStatement)node).Expression));
			else if (node is DeclarationStatement)
			{
				DeclarationStatement s = (DeclarationStatement)node;
				Line(Expr(s.Declaration) + " = " + Expr(s.Initializer));
			}
			else if (node is TypeMember)
				WriteMember((TypeMember)node);
			else
				Line(Expr(node));
		}

		void WriteMember(TypeMember member)
		{
			foreach (Attribute a in member.Attributes)
				Line("[" + Expr(a) + "]");
			string mods = Modifiers(member.Modifiers);
			if (member is Method)
			{
				Method m = (Method)member;
				Line(mods + "def " + m.Name + "(" + List(m.Parameters) + ")" + As(m.ReturnType) + ":");
				Body(m.Body);
			}
			else if (member is Field)
			{
				Field f = (Field)member;
				Line(mods + f.Name + (f.Initializer != null ? " = " + Expr(f.Initializer) : ""));
			}
			else if (member is Property)
			{
				Property p = (Property)member;
				Line(mods + p.Name + As(p.Type) + ":");
				if (p.Getter != null)
				{
					indent++;
					Line("get:");
					Body(p.Getter.Body);
					indent--;
				}
			}
		}

		static string Modifiers(TypeMemberModifiers mods)
		{
			StringBuilder s = new StringBuilder();
			if ((mods & TypeMemberModifiers.Public) != 0) s.Append("public ");
			if ((mods & TypeMemberModifiers.Protected) != 0) s.Append("protected ");
			if ((mods & TypeMemberModifiers.Static) != 0) s.Append("static ");
			if ((mods & TypeMemberModifiers.Final) != 0) s.Append("final ");
			if ((mods & TypeMemberModifiers.Override) != 0) s.Append("override ");
			return s.ToString();
		}

		static string As(TypeReference type)
		{
			return type == null ? "" : " as " + Expr(type);
		}

		static string List<T>(IEnumerable<T> nodes) where T : Node
		{
			List<string> parts = new List<string>();
			foreach (T n in nodes)
				parts.Add(Expr(n));
			return string.Join(", ", parts);
		}

		// An operand that is itself an operation goes in parentheses.
		static string Operand(Expression e)
		{
			return e is BinaryExpression || e is UnaryExpression ? "(" + Expr(e) + ")" : Expr(e);
		}

		static string Expr(Node node)
		{
			if (node == null)
				return "<null>";
			if (node is MemberReferenceExpression)
				return Operand(((MemberReferenceExpression)node).Target) + "." + ((MemberReferenceExpression)node).Name;
			if (node is ReferenceExpression)
				return ((ReferenceExpression)node).Name;
			if (node is MethodInvocationExpression)
				return Operand(((MethodInvocationExpression)node).Target) + "(" + List(((MethodInvocationExpression)node).Arguments) + ")";
			if (node is BinaryExpression)
			{
				BinaryExpression b = (BinaryExpression)node;
				return Operand(b.Left) + " " + Operator(b.Operator) + " " + Operand(b.Right);
			}
			// Whatever its Operator, a unary expression prints as not here, where Boo's own
			// printer writes each unary operator's own sign.
			if (node is UnaryExpression)
				return "not " + Operand(((UnaryExpression)node).Operand);
			if (node is TryCastExpression)
				return "(" + Expr(((TryCastExpression)node).Target) + " as " + Expr(((TryCastExpression)node).Type) + ")";
			if (node is BlockExpression)
			{
				BlockExpression b = (BlockExpression)node;
				List<string> body = new List<string>();
				foreach (Statement s in b.Body.Statements)
					body.Add(Print(s));
				return "{ " + List(b.Parameters) + " | " + string.Join("; ", body) + " }";
			}
			if (node is StringLiteralExpression)
				return "'" + ((StringLiteralExpression)node).Value + "'";
			if (node is BoolLiteralExpression)
				return ((BoolLiteralExpression)node).Value ? "true" : "false";
			if (node is IntegerLiteralExpression)
				return ((IntegerLiteralExpression)node).Value.ToString();
			if (node is NullLiteralExpression)
				return "null";
			if (node is SimpleTypeReference)
				return ((SimpleTypeReference)node).Name;
			if (node is CallableTypeReference)
				return "callable(" + List(((CallableTypeReference)node).Parameters) + ")";
			if (node is ParameterDeclaration)
				return ((ParameterDeclaration)node).Name + As(((ParameterDeclaration)node).Type);
			if (node is Declaration)
				return ((Declaration)node).Name;
			if (node is ExpressionPair)
				return Expr(((ExpressionPair)node).First) + ": " + Expr(((ExpressionPair)node).Second);
			if (node is Attribute)
				return ((Attribute)node).Name + "(" + List(((Attribute)node).NamedArguments) + ")";
			if (node is Statement || node is TypeMember)
				return Print(node).Replace('\n', ' ');
			// A node kind not handled above prints as its type name alone, where Boo's own
			// printer, which a real node's ToString uses, writes every node as source.
			return node.GetType().Name;
		}

		static string Operator(BinaryOperatorType op)
		{
			switch (op)
			{
				case BinaryOperatorType.Assign: return "=";
				case BinaryOperatorType.Equality: return "==";
				case BinaryOperatorType.Inequality: return "!=";
				case BinaryOperatorType.And: return "and";
				case BinaryOperatorType.LessThan: return "<";
				// Every operator not named above prints as a minus sign, where Boo's printer
				// writes each operator's own symbol; with this stub's enum only Subtraction lands
				// here.
				default: return "-";
			}
		}
	}
}
