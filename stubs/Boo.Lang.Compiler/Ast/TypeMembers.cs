// Stand-ins for the Boo compiler's type-member and type-reference nodes (Boo.Lang.Compiler.Ast) that the
// game's macros yield: Method, Field, Property, Attribute, parameters and type references.
using System;

namespace Boo.Lang.Compiler.Ast
{
	/// <summary>
	/// Only these five flags exist in this stub, unlike Boo's own TypeMemberModifiers, which also
	/// has members such as Private, Internal, Virtual and Abstract, so flag values may not match
	/// Boo's.
	/// </summary>
	[Flags]
	public enum TypeMemberModifiers { None = 0, Protected = 1, Public = 2, Static = 4, Final = 8, Override = 16 }

	public abstract class TypeMember : Node
	{
		protected TypeMember(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public TypeMemberModifiers Modifiers { get; set; }
		public string Name { get; set; }
		public AttributeCollection Attributes { get; set; } = new AttributeCollection();
	}

	public class Method : TypeMember
	{
		public Method(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public ParameterDeclarationCollection Parameters { get; set; } = new ParameterDeclarationCollection();
		public TypeReference ReturnType { get; set; }
		public Block Body { get; set; }
	}

	public class Field : TypeMember
	{
		public Field(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public Expression Initializer { get; set; }
		public bool IsVolatile { get; set; }
	}

	public class Property : TypeMember
	{
		public Property(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public Method Getter { get; set; }
		public TypeReference Type { get; set; }
	}

	// An attribute on a member: [Name(named: value, ...)].
	public class Attribute : Node
	{
		public Attribute(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public string Name { get; set; }
		public ExpressionPairCollection NamedArguments { get; set; } = new ExpressionPairCollection();
	}

	public class ExpressionPair : Node
	{
		public ExpressionPair(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public Expression First { get; set; }
		public Expression Second { get; set; }
	}

	public class ParameterDeclaration : Node
	{
		public ParameterDeclaration(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public string Name { get; set; }
		public TypeReference Type { get; set; }
	}

	public abstract class TypeReference : Node
	{
		protected TypeReference()
		{
		}

		protected TypeReference(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public bool IsPointer { get; set; }

		public static TypeReference Lift(TypeReference node)
		{
			return Clone(node);
		}
	}

	public class SimpleTypeReference : TypeReference
	{
		public SimpleTypeReference()
		{
		}

		public SimpleTypeReference(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public string Name { get; set; }
	}

	// callable(T1, T2): the type of a function value with these parameters.
	public class CallableTypeReference : TypeReference
	{
		public CallableTypeReference(LexicalInfo lexicalInfo) : base(lexicalInfo)
		{
		}

		public ParameterDeclarationCollection Parameters { get; set; } = new ParameterDeclarationCollection();
	}
}
