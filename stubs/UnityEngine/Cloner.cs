// Part of the engine stand-in: Object.Instantiate, a deep copy of a GameObject tree whose references inside the tree point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Clone(Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = (Object)memberwiseClone.Invoke(original, null);
				copy.instanceId = new Object().instanceId;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			int from = Engine.BeginDefer();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> pairs = new List<Component>();
			GameObject root = CopyTree(source, map, pairs);
			root.name = source.name + "(Clone)";
			foreach (Component c in pairs)
			{
				Component copy = (Component)map[c];
				if (c is Behaviour b) ((Behaviour)copy).enabledSelf = b.enabledSelf;
				foreach (FieldInfo f in Serialization.Fields(c.GetType()))
					f.SetValue(copy, CopyValue(f.GetValue(c), map, 0));
			}
			Engine.EndDefer(from, false);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, List<Component> pairs)
		{
			GameObject copy = new GameObject(source.name);
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.activeSelfFlag = source.activeSelfFlag;
			Transform st = source.transform, ct = copy.transform;
			ct.localPosition = st.localPosition;
			ct.localRotation = st.localRotation;
			ct.localScale = st.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component cc = copy.AddComponentOfType(c.GetType());
				map[c] = cc;
				pairs.Add(c);
			}
			foreach (Transform child in st.children)
			{
				GameObject childCopy = CopyTree(child.gameObject, map, pairs);
				childCopy.transform.SetParent(ct, false);
			}
			return copy;
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null || value is string || value.GetType().IsValueType) return value;
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (value is Array array)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
				return copy;
			}
			Type t = value.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) copy.Add(CopyValue(item, map, depth));
				return copy;
			}
			if (Serialization.IsPlainSerializable(t) && depth < 10)
			{
				object copy = Serialization.New(t);
				foreach (FieldInfo f in Serialization.Fields(t))
					f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
				return copy;
			}
			return value;
		}
	}
}
