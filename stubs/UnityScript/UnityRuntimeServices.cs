// Stand-in for UnityScript.Lang.UnityRuntimeServices (headless): Boo's Invoke plus coroutine auto-start, enumeration and value-type write-back.
using System;
using System.Collections;
using System.Reflection;
using Boo.Lang.Runtime;

namespace UnityScript.Lang
{
	public static class UnityRuntimeServices
	{
		public abstract class ValueTypeChange
		{
			public object Target;
			public object Value;
		}

		public class MemberValueTypeChange : ValueTypeChange
		{
			public string Member;

			public MemberValueTypeChange(object target, string member, object value)
			{
				Target = target;
				Member = member;
				Value = value;
			}
		}

		// An IEnumerator result of a method of a script (MonoBehaviour) target is started there as a coroutine.
		public static object Invoke(object target, string name, object[] args, Type scriptBaseType)
		{
			object result = RuntimeServices.Invoke(target, name, args);
			Type type = target.GetType();
			if (result is IEnumerator e && type.IsSubclassOf(scriptBaseType) && !IsStatic(type, name))
				return type.GetMethod("StartCoroutine_Auto", new[] { typeof(IEnumerator) }).Invoke(target, BindingFlags.DoNotWrapExceptions, null, new object[] { e }, null);
			return result;
		}

		static bool IsStatic(Type type, string name)
		{
			try
			{
				MethodInfo m = type.GetMethod(name);
				return m == null || m.IsStatic;
			}
			catch (AmbiguousMatchException)
			{
				return true;
			}
		}

		public static IEnumerator GetEnumerator(object obj)
		{
			if (obj == null) return Type.EmptyTypes.GetEnumerator();
			return obj is IList list ? new ListUpdater(list) : ((IEnumerable)obj).GetEnumerator();
		}

		public static void Update(IEnumerator e, object newValue)
		{
			if (e is ListUpdater u) u.list[u.index] = newValue;
		}

		public static void PropagateValueTypeChanges(ValueTypeChange[] changes)
		{
			foreach (ValueTypeChange c in changes)
			{
				if (c.Value == null || !c.Value.GetType().IsValueType) break;
				if (c is MemberValueTypeChange m) RuntimeServices.SetProperty(m.Target, m.Member, m.Value);
			}
		}

		// Walks a list by index, so Update can write the current element back.
		class ListUpdater : IEnumerator
		{
			public readonly IList list;
			public int index = -1;

			public ListUpdater(IList list)
			{
				this.list = list;
			}

			public object Current => list[index];
			public bool MoveNext() => ++index < list.Count;
			public void Reset() => index = -1;
		}
	}
}
