// Stand-ins for the Boo runtime's (Boo.Lang.dll) callable interface and collections: ICallable, the
// non-generic List, Hash and the Builtins range/array that the game's Boo-made code calls.
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;

namespace Boo.Lang
{
	public interface ICallable
	{
		object Call(object[] args);
	}

	// Boo's untyped list. Its GetEnumerator is List<object>'s disposable one, so `using (var e = list.GetEnumerator())` works.
	public class List : List<object>
	{
		public List()
		{
		}

		// Boo's list takes the array over without a copy when takeOwnership is true; a List<object> always holds its own copy.
		public List(object[] items, bool takeOwnership) : base(items)
		{
		}
	}

	public class Hash : Hashtable
	{
		public Hash()
		{
		}
	}

	public static class Builtins
	{
		// Counts from begin towards end, end excluded; downwards when end is below begin.
		public static IEnumerable<int> range(int begin, int end)
		{
			if (begin < end)
			{
				for (int i = begin; i < end; ++i)
					yield return i;
			}
			else
			{
				for (int i = begin; i > end; --i)
					yield return i;
			}
		}

		// A typed array of the collection's items, each coerced to the element type (an item that cannot be stored throws).
		public static Array array(Type elementType, ICollection collection)
		{
			if (elementType == null) throw new ArgumentNullException("elementType");
			if (collection == null) throw new ArgumentNullException("collection");
			Array result = Array.CreateInstance(elementType, collection.Count);
			int i = 0;
			foreach (object item in collection)
				result.SetValue(RuntimeServices.Coerce(item, elementType), i++);
			return result;
		}
	}
}
