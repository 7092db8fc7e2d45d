// Part of the engine stand-in: which fields Unity serializes (what a scene file, a prefab and Instantiate carry).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Serialization
	{
		internal const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

		internal static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly; }

		static bool IsBase(Type t) { return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object); }

		// Fields of the type and its bases up to MonoBehaviour: the game's serialized fields, or every field of the engine's own types.
		internal static FieldInfo[] Fields(Type type)
		{
			if (cache.TryGetValue(type, out FieldInfo[] fields)) return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && !IsBase(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Flags))
					if (IsEngine(t) ? !f.IsLiteral : IsSerialized(f)) list.Add(f);
			fields = list.ToArray();
			cache[type] = fields;
			return fields;
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || Attribute.IsDefined(f, typeof(NonSerializedAttribute))) return false;
			if (!f.IsPublic)
			{
				bool marked = false;
				foreach (object a in f.GetCustomAttributes(true))
					if (a.GetType().Name == "SerializeFieldAttribute") marked = true;
				if (!marked) return false;
			}
			return IsSerializable(f.FieldType, true);
		}

		internal static bool IsSerializable(Type t, bool allowCollection)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (allowCollection && t.IsArray && t.GetArrayRank() == 1) return IsSerializable(t.GetElementType(), false);
			if (allowCollection && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0], false);
			if (t.IsValueType && t.Namespace == "UnityEngine") return true;
			return IsPlainSerializable(t);
		}

		internal static bool IsPlainSerializable(Type t)
		{
			return Attribute.IsDefined(t, typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && !t.IsArray && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t) && !IsEngine(t) && t.Assembly != typeof(object).Assembly;
		}

		internal static object New(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true)
				: System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}
	}
}
