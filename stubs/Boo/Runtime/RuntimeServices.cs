// Stand-in for Boo.Lang.Runtime.RuntimeServices (headless): late-bound members, calls, conversions and operators by Boo's rules.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Reflection;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		const BindingFlags AllDeclared = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		static readonly ConcurrentDictionary<(Type, string), MemberInfo> members = new();
		static readonly ConcurrentDictionary<(Type, string, bool), MethodInfo[]> methods = new();
		static readonly ConcurrentDictionary<(Type, Type), MethodInfo> implicits = new();

		public static object GetProperty(object target, string name)
		{
			if (target == null) throw new NullReferenceException("GetProperty '" + name + "' of null");
			switch (Member(target.GetType(), name))
			{
				case FieldInfo f: return f.GetValue(target);
				case PropertyInfo p: return Call(p.GetMethod, target, null);
				case MethodInfo ext: return Call(ext, null, new[] { target });
			}
			throw new MissingMemberException(target.GetType().FullName, name);
		}

		public static object SetProperty(object target, string name, object value)
		{
			if (target == null) throw new NullReferenceException("SetProperty '" + name + "' of null");
			switch (Member(target.GetType(), name))
			{
				case FieldInfo f:
					value = Coerce(value, f.FieldType);
					f.SetValue(target, value);
					return value;
				case PropertyInfo p when p.SetMethod != null:
					value = Coerce(value, p.PropertyType);
					Call(p.SetMethod, target, new[] { value });
					return value;
			}
			throw new MissingMemberException(target.GetType().FullName, name);
		}

		/// <summary>
		/// Targets that implement IQuackFu get no special handling in this stub, unlike Boo, which
		/// passes the call to their QuackInvoke.
		/// </summary>
		public static object Invoke(object target, string name, object[] args)
		{
			if (target == null) throw new NullReferenceException("Invoke '" + name + "' on null");
			Type type = target as Type;
			if (type != null ? TryCall(Methods(type, name, true), null, args, out object r) : TryCall(Methods(target.GetType(), name, false), target, args, out r)) return r;
			throw new MissingMethodException((type ?? target.GetType()).FullName, name);
		}

		public static object Coerce(object value, Type toType)
		{
			if (value == null || toType.IsInstanceOfType(value)) return value;
			if (value is ICoercible c) return c.Coerce(toType);
			Type t = value.GetType();
			if (IsNumeric(t) && IsNumeric(toType)) return ToNumeric(value, toType);
			MethodInfo m = Implicit(t, toType);
			return m != null ? Call(m, null, new[] { value }) : value;
		}

		public static bool ToBool(object value)
		{
			switch (value)
			{
				case null: return false;
				case bool b: return b;
				case string s: return s.Length != 0;
			}
			MethodInfo m = Implicit(value.GetType(), typeof(bool));
			if (m != null) return (bool)Call(m, null, new[] { value });
			return !IsNumeric(value.GetType()) || Convert.ToBoolean(value, Inv);
		}

		public static bool EqualityOperator(object lhs, object rhs)
		{
			if (lhs == rhs) return true;
			if (lhs == null) return rhs.Equals(null);
			if (rhs == null) return lhs.Equals(null);
			if (IsNumeric(lhs.GetType()) && IsNumeric(rhs.GetType())) return (bool)Numeric("op_Equality", lhs, rhs);
			if (lhs is System.Array a && rhs is System.Array b)
			{
				if (a.Length != b.Length) return false;
				for (int i = 0; i < a.Length; i++)
					if (!EqualityOperator(a.GetValue(i), b.GetValue(i))) return false;
				return true;
			}
			return lhs.Equals(rhs) || rhs.Equals(lhs);
		}

		public static string op_Addition(string lhs, string rhs) => lhs + rhs;
		public static string op_Addition(string lhs, object rhs) => lhs + rhs;
		public static string op_Addition(object lhs, string rhs) => lhs + rhs;

		public static object InvokeBinaryOperator(string operatorName, object lhs, object rhs)
		{
			if (lhs == null || rhs == null)
			{
				if (operatorName == "op_Addition" && (lhs is string || rhs is string)) return string.Concat(lhs, rhs);
				throw new NullReferenceException("null operand of " + operatorName);
			}
			if (IsNumeric(lhs.GetType()) && IsNumeric(rhs.GetType())) return Numeric(operatorName, lhs, rhs);
			object[] args = { lhs, rhs };
			foreach (Type t in new[] { lhs.GetType(), rhs.GetType(), typeof(RuntimeServices) })
				if (TryCall(Methods(t, operatorName, true), null, args, out object r)) return r;
			throw new MissingMethodException(lhs.GetType().FullName, operatorName);
		}

		public static object GetSlice(object target, string name, object[] args)
		{
			if (name.Length > 0) target = GetProperty(target, name);
			if (target is System.Array a) return a.GetValue(Index(a, args[0]));
			return Invoke(target, "get_" + DefaultMember(target), args);
		}

		public static object SetSlice(object target, string name, object[] args)
		{
			if (name.Length > 0) target = GetProperty(target, name);
			object value = args[args.Length - 1];
			if (target is System.Array a)
			{
				value = Coerce(value, a.GetType().GetElementType());
				a.SetValue(value, Index(a, args[0]));
			}
			else Invoke(target, "set_" + DefaultMember(target), args);
			return value;
		}

		public static float UnboxSingle(object value) => Convert.ToSingle(value, Inv);
		public static int UnboxInt32(object value) => Convert.ToInt32(value, Inv);
		public static bool UnboxBoolean(object value) => Convert.ToBoolean(value, Inv);

		public static int NormalizeArrayIndex(System.Array target, int index)
		{
			return index >= 0 ? Math.Min(index, target.Length) : Math.Max(0, index + target.Length);
		}

		// Lookup order: own fields/properties (any access, instance or static, bases too), UnityScript extensions, then ignoring case.
		static MemberInfo Member(Type type, string name)
		{
			return members.GetOrAdd((type, name), k => Find(k.Item1, k.Item2, 0)
				?? typeof(UnityScript.Lang.Extensions).GetMethod("get_" + k.Item2, new[] { k.Item1 })
				?? Find(k.Item1, k.Item2, BindingFlags.IgnoreCase));
		}

		static MemberInfo Find(Type t, string name, BindingFlags extra)
		{
			for (; t != null; t = t.BaseType)
				foreach (MemberInfo m in t.GetMember(name, MemberTypes.Field | MemberTypes.Property, AllDeclared | extra))
					if (!(m is PropertyInfo p) || p.GetIndexParameters().Length == 0) return m;
			return null;
		}

		static MethodInfo[] Methods(Type type, string name, bool staticOnly)
		{
			return methods.GetOrAdd((type, name, staticOnly), k => k.Item1
				.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy | (k.Item3 ? 0 : BindingFlags.Instance))
				.Where(m => m.Name == k.Item2 && !m.ContainsGenericParameters).ToArray());
		}

		static object Call(MethodInfo m, object target, object[] args)
		{
			return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		// Picks the overload with the best summed score (a params method also in its expanded form) and converts the arguments.
		static bool TryCall(MethodInfo[] candidates, object target, object[] args, out object result)
		{
			MethodInfo best = null;
			bool bestExpanded = false;
			int bestScore = -1;
			foreach (MethodInfo m in candidates)
			{
				ParameterInfo[] ps = m.GetParameters();
				bool hasParams = ps.Length > 0 && ps[ps.Length - 1].IsDefined(typeof(ParamArrayAttribute));
				for (int form = 0; form < (hasParams ? 2 : 1); form++)
				{
					int s = Score(ps, args, form == 1);
					if (s > bestScore) { best = m; bestScore = s; bestExpanded = form == 1; }
				}
			}
			result = null;
			if (best == null) return false;
			result = Call(best, target, Arguments(best.GetParameters(), args, bestExpanded));
			return true;
		}

		static int Score(ParameterInfo[] ps, object[] args, bool expanded)
		{
			int n = ps.Length, total = 0;
			if (expanded ? args.Length < n - 1 : args.Length != n) return -1;
			for (int i = 0; i < args.Length; i++)
			{
				int s = Score(expanded && i >= n - 1 ? ps[n - 1].ParameterType.GetElementType() : ps[i].ParameterType, args[i]);
				if (s < 0) return -1;
				total += s;
			}
			return total;
		}

		// exact 7 > upcast 6 > widening numeric 5 > implicit operator 4 > narrowing numeric 3 > downcast 2; -1 = not applicable
		static int Score(Type p, object arg)
		{
			if (arg == null) return !p.IsValueType || Nullable.GetUnderlyingType(p) != null ? 6 : -1;
			Type t = arg.GetType();
			if (t == p) return 7;
			if (p.IsAssignableFrom(t)) return 6;
			if (IsNumeric(t) && IsNumeric(p)) return Widens(Type.GetTypeCode(t), Type.GetTypeCode(p)) ? 5 : 3;
			if (Implicit(t, p) != null) return 4;
			return t.IsAssignableFrom(p) ? 2 : -1;
		}

		static object[] Arguments(ParameterInfo[] ps, object[] args, bool expanded)
		{
			int n = ps.Length;
			object[] r = new object[n];
			for (int i = 0; i < (expanded ? n - 1 : n); i++) r[i] = Coerce(args[i], ps[i].ParameterType);
			if (expanded)
			{
				Type e = ps[n - 1].ParameterType.GetElementType();
				System.Array rest = System.Array.CreateInstance(e, args.Length - n + 1);
				for (int i = n - 1; i < args.Length; i++) rest.SetValue(Coerce(args[i], e), i - n + 1);
				r[n - 1] = rest;
			}
			return r;
		}

		static MethodInfo Implicit(Type from, Type to)
		{
			return implicits.GetOrAdd((from, to), k => new[] { k.Item1, k.Item2 }
				.SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy))
				.FirstOrDefault(m => m.Name == "op_Implicit" && k.Item2.IsAssignableFrom(m.ReturnType)
					&& m.GetParameters() is [var p] && p.ParameterType.IsAssignableFrom(k.Item1)));
		}

		// Enums count as numeric (their TypeCode is the underlying one); char and bool do not.
		static bool IsNumeric(Type t)
		{
			TypeCode c = Type.GetTypeCode(t);
			return c >= TypeCode.SByte && c <= TypeCode.Decimal;
		}

		// Integral TypeCodes run SByte, Byte, Int16, UInt16, ... UInt64: odd codes are signed, each pair doubles in size.
		static bool Widens(TypeCode from, TypeCode to)
		{
			if (from == to || to == TypeCode.Double) return from != TypeCode.Decimal || to != TypeCode.Double;
			if (to == TypeCode.Single || to == TypeCode.Decimal) return from < TypeCode.Single;
			if (from >= TypeCode.Single) return false;
			return (to - TypeCode.SByte) / 2 > (from - TypeCode.SByte) / 2 && ((int)to % 2 == 1 || (int)from % 2 == 0);
		}

		static TypeCode Promote(TypeCode a, TypeCode b)
		{
			TypeCode m = a > b ? a : b;
			if (m < TypeCode.Int32) return TypeCode.Int32;
			return m == TypeCode.UInt32 && ((int)a % 2 == 1 || (int)b % 2 == 1) ? TypeCode.Int64 : m;
		}

		static object ToNumeric(object v, Type to)
		{
			if (to.IsEnum) return Enum.ToObject(to, ToNumeric(v, Enum.GetUnderlyingType(to)));
			if (v is Enum) v = Convert.ChangeType(v, Enum.GetUnderlyingType(v.GetType()), Inv);
			if (Type.GetTypeCode(to) < TypeCode.Single && (v is float || v is double)) v = Math.Truncate(Convert.ToDouble(v, Inv));
			return Convert.ChangeType(v, to, Inv);
		}

		static object Numeric(string op, object l, object r)
		{
			switch (Promote(Type.GetTypeCode(l.GetType()), Type.GetTypeCode(r.GetType())))
			{
				case TypeCode.Double: return Op(op, Convert.ToDouble(l, Inv), Convert.ToDouble(r, Inv));
				case TypeCode.Single: return Op(op, Convert.ToSingle(l, Inv), Convert.ToSingle(r, Inv));
				case TypeCode.Decimal: return Op(op, Convert.ToDecimal(l, Inv), Convert.ToDecimal(r, Inv));
				case TypeCode.UInt64: return Op(op, Convert.ToUInt64(l, Inv), Convert.ToUInt64(r, Inv));
				case TypeCode.Int64: return Op(op, Convert.ToInt64(l, Inv), Convert.ToInt64(r, Inv));
				case TypeCode.UInt32: return Op(op, Convert.ToUInt32(l, Inv), Convert.ToUInt32(r, Inv));
				default: return Op(op, Convert.ToInt32(l, Inv), Convert.ToInt32(r, Inv));
			}
		}

		static object Op<T>(string op, T a, T b) where T : INumber<T>
		{
			switch (op)
			{
				case "op_Addition": return a + b;
				case "op_Subtraction": return a - b;
				case "op_Multiply": return a * b;
				case "op_Division": return a / b;
				case "op_Modulus": return a % b;
				case "op_LessThan": return a < b;
				case "op_GreaterThan": return a > b;
				case "op_LessThanOrEqual": return a <= b;
				case "op_GreaterThanOrEqual": return a >= b;
				case "op_Equality": return a == b;
			}
			throw new MissingMethodException(typeof(T).FullName, op);
		}

		static int Index(System.Array a, object index)
		{
			int i = Convert.ToInt32(index, Inv);
			return i < 0 ? i + a.Length : i;
		}

		static string DefaultMember(object target)
		{
			return target.GetType().GetCustomAttribute<DefaultMemberAttribute>()?.MemberName ?? "Item";
		}
	}
}
