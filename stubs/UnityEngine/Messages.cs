// Part of the engine stand-in: calls scripts' methods by name (Unity messages, SendMessage, Invoke), logging their exceptions as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] Find(Type type, string name)
		{
			if (cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Flags | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
						list.Add(m);
			found = list.ToArray();
			cache[(type, name)] = found;
			return found;
		}

		internal static bool Has(MonoBehaviour mb, string name) { return Find(mb.GetType(), name).Length > 0; }

		static MethodInfo Pick(MethodInfo[] methods, object value)
		{
			MethodInfo none = null, one = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) none ??= m;
				else if (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)) one ??= m;
			}
			return value == null ? none ?? one : one ?? none;
		}

		// Calls the method; a returned IEnumerator is started as a coroutine unless returnRoutine.
		internal static object Call(MonoBehaviour mb, string name, object value, bool returnRoutine)
		{
			MethodInfo m = Pick(Find(mb.GetType(), name), value);
			if (m == null) return null;
			object result = null;
			try
			{
				result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { value });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
			if (!returnRoutine && result is IEnumerator routine) Coroutines.Start(mb, routine, null);
			return result;
		}

		internal static bool SendToObject(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.destroyed || Pick(Find(mb.GetType(), name), value) == null) continue;
				received = true;
				Call(mb, name, value, false);
			}
			return received;
		}
	}
}
