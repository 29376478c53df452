// Stand-in for the Boo compiler's AST base (Boo.Lang.Compiler.Ast): Node, LexicalInfo and the node
// collections with their FromArray builders. Nodes are plain data holders; ToString prints Boo source.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Boo.Lang.Compiler.Ast
{
	public class LexicalInfo
	{
		public static readonly LexicalInfo Empty = new LexicalInfo(null, -1, -1);

		public LexicalInfo(string fileName, int line, int column)
		{
			FileName = fileName;
			Line = line;
			Column = column;
		}

		public string FileName { get; private set; }
		public int Line { get; private set; }
		public int Column { get; private set; }
		public bool IsValid { get { return Line > 0; } }

		public override string ToString()
		{
			return IsValid ? FileName + "(" + Line + "," + Column + ")" : "(no position)";
		}
	}

	/// <summary>
	/// Unlike Boo's Node, this one keeps no ParentNode and accepts no visitor; its children are
	/// found by reflection over its public properties instead.
	/// </summary>
	public abstract class Node
	{
		protected Node() : this(LexicalInfo.Empty)
		{
		}

		protected Node(LexicalInfo lexicalInfo)
		{
			LexicalInfo = lexicalInfo ?? LexicalInfo.Empty;
		}

		public LexicalInfo LexicalInfo { get; set; }

		public override string ToString()
		{
			return CodePrinter.Print(this);
		}

		// The nodes held in this node's properties (single nodes and collections), in declaration order.
		internal IEnumerable<Node> ChildNodes()
		{
			foreach (PropertyInfo p in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (p.GetIndexParameters().Length != 0)
					continue;
				if (typeof(Node).IsAssignableFrom(p.PropertyType))
				{
					Node child = (Node)p.GetValue(this);
					if (child != null)
						yield return child;
				}
				else if (typeof(IEnumerable<Node>).IsAssignableFrom(p.PropertyType))
				{
					IEnumerable<Node> items = (IEnumerable<Node>)p.GetValue(this);
					if (items == null)
						continue;
					foreach (Node child in items)
					{
						if (child != null)
							yield return child;
					}
				}
			}
		}

		internal void PreserveLexicalInfo(LexicalInfo info)
		{
			if (!LexicalInfo.IsValid)
				LexicalInfo = info;
			foreach (Node child in ChildNodes())
				child.PreserveLexicalInfo(info);
		}

		// A deep copy: the node, the nodes in its properties and the contents of its collections.
		internal Node CloneNode()
		{
			Node copy = (Node)MemberwiseClone();
			foreach (PropertyInfo p in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!p.CanWrite || p.GetIndexParameters().Length != 0)
					continue;
				object value = p.GetValue(this);
				if (value is Node)
					p.SetValue(copy, ((Node)value).CloneNode());
				else if (value is INodeCollection)
					p.SetValue(copy, ((INodeCollection)value).CloneItems());
			}
			return copy;
		}

		internal static T Clone<T>(T node) where T : Node
		{
			return node == null ? null : (T)node.CloneNode();
		}
	}

	internal interface INodeCollection
	{
		object CloneItems();
	}

	/// <summary>
	/// Boo's NodeCollection can be changed after it is built (Add, Insert, Remove and more) and
	/// sets each item's parent; this one is filled only through FromArray and sets no parent.
	/// </summary>
	public class NodeCollection<T> : IEnumerable<T>, INodeCollection where T : Node
	{
		List<T> items = new List<T>();

		public int Count { get { return items.Count; } }

		public T this[int index] { get { return items[index]; } }

		public IEnumerator<T> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		object INodeCollection.CloneItems()
		{
			NodeCollection<T> copy = (NodeCollection<T>)MemberwiseClone();
			copy.items = new List<T>();
			foreach (T item in items)
				copy.items.Add(Node.Clone(item));
			return copy;
		}

		internal static TCollection Fill<TCollection>(TCollection collection, bool clone, T[] items) where TCollection : NodeCollection<T>
		{
			if (items != null)
			{
				foreach (T item in items)
					collection.items.Add(clone ? Node.Clone(item) : item);
			}
			return collection;
		}
	}

	public class StatementCollection : NodeCollection<Statement>
	{
		public static StatementCollection FromArray(params Statement[] items)
		{
			return Fill(new StatementCollection(), false, items);
		}
	}

	public class ExpressionCollection : NodeCollection<Expression>
	{
		public static ExpressionCollection FromArray(params Expression[] items)
		{
			return Fill(new ExpressionCollection(), false, items);
		}
	}

	public class ExpressionPairCollection : NodeCollection<ExpressionPair>
	{
		public static ExpressionPairCollection FromArray(params ExpressionPair[] items)
		{
			return Fill(new ExpressionPairCollection(), false, items);
		}
	}

	public class AttributeCollection : NodeCollection<Attribute>
	{
		public static AttributeCollection FromArray(params Attribute[] items)
		{
			return Fill(new AttributeCollection(), false, items);
		}
	}

	public class ParameterDeclarationCollection : NodeCollection<ParameterDeclaration>
	{
		// clone: store copies of the given declarations instead of the declarations themselves.
		public static ParameterDeclarationCollection FromArray(bool clone, params ParameterDeclaration[] items)
		{
			return Fill(new ParameterDeclarationCollection(), clone, items);
		}
	}
}
