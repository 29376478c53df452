// Stand-ins for the Boo runtime's dynamic helpers and errors (Boo.Lang.Runtime.RuntimeServices,
// Boo.Lang.Runtime.AssertionFailedException, Boo.Lang.PatternMatching.MatchError) as the game calls them.
using System;
using System.Globalization;
using System.Reflection;

namespace Boo.Lang.Runtime
{
	public class AssertionFailedException : Exception
	{
		public AssertionFailedException(string message) : base(message)
		{
		}
	}

	public static class RuntimeServices
	{
		// Converts value for a cast to toType: numbers between numeric types, anything to its text for string,
		// user-defined implicit operators, delegates of another type with the same method. Otherwise the value is
		// returned unchanged and the caller's cast fails.
		public static object Coerce(object value, Type toType)
		{
			if (value == null || toType.IsInstanceOfType(value))
				return value;
			if (toType == typeof(string))
				return Convert.ToString(value, CultureInfo.InvariantCulture);
			if (IsNumeric(value.GetType()) && IsNumeric(toType))
				return Convert.ChangeType(value, toType, CultureInfo.InvariantCulture);
			MethodInfo op = FindImplicit(toType, value.GetType(), toType) ?? FindImplicit(value.GetType(), value.GetType(), toType);
			if (op != null)
				return op.Invoke(null, new object[] { value });
			Delegate d = value as Delegate;
			if (d != null && typeof(Delegate).IsAssignableFrom(toType))
				return Delegate.CreateDelegate(toType, d.Target, d.Method);
			return value;
		}

		public static int UnboxInt32(object value)
		{
			if (value is int)
				return (int)value;
			IConvertible c = value as IConvertible;
			if (value == null || c == null || !(IsNumeric(value.GetType()) || value is bool || value is char))
				throw new InvalidCastException("Cannot unbox " + (value == null ? "null" : value.GetType().FullName) + " as int");
			return value is char ? (char)value : c.ToInt32(CultureInfo.InvariantCulture);
		}

		// A negative index counts from the end of the array, as Boo indexing does.
		public static int NormalizeArrayIndex(Array target, int index)
		{
			return index < 0 ? index + target.Length : index;
		}

		public static string op_Addition(string lhs, string rhs)
		{
			return string.Concat(lhs, rhs);
		}

		public static string op_Addition(string lhs, object rhs)
		{
			return string.Concat(lhs, rhs);
		}

		// Arrays are equal when both are null, or they have the same length and equal items in order.
		public static bool op_Equality(Array lhs, Array rhs)
		{
			if (ReferenceEquals(lhs, rhs))
				return true;
			if (lhs == null || rhs == null || lhs.Length != rhs.Length)
				return false;
			for (int i = 0; i < lhs.Length; ++i)
			{
				if (!ItemEquals(lhs.GetValue(i), rhs.GetValue(i)))
					return false;
			}
			return true;
		}

		static bool ItemEquals(object a, object b)
		{
			if (a == null || b == null)
				return a == b;
			if (IsNumeric(a.GetType()) && IsNumeric(b.GetType()))
				return Convert.ToDecimal(a, CultureInfo.InvariantCulture) == Convert.ToDecimal(b, CultureInfo.InvariantCulture);
			Array aa = a as Array, ba = b as Array;
			if (aa != null && ba != null)
				return op_Equality(aa, ba);
			return a.Equals(b);
		}

		static bool IsNumeric(Type t)
		{
			switch (Type.GetTypeCode(t))
			{
				case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16:
				case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64:
				case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
					return !t.IsEnum;
			}
			return false;
		}

		static MethodInfo FindImplicit(Type owner, Type from, Type to)
		{
			foreach (MethodInfo m in owner.GetMethods(BindingFlags.Public | BindingFlags.Static))
			{
				if (m.Name != "op_Implicit" || !to.IsAssignableFrom(m.ReturnType))
					continue;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(from))
					return m;
			}
			return null;
		}
	}
}

namespace Boo.Lang.PatternMatching
{
	public class MatchError : Exception
	{
		public MatchError(string message) : base(message)
		{
		}
	}
}
