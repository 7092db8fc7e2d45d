// Part of the engine stand-in: fills the serialized references still null in the game's scripts as the missing scene or prefab file would have:
// a sprite, sound, material, texture or mesh is a blank placeholder named after the field; a Transform or GameObject is an empty child named
// after the field; another component is the one on the object or its parents, else a new child holding one (filled the same way, 3 levels deep);
// strings are empty, arrays and lists empty, plain serializable classes created; numbers keep their defaults.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class SceneFill
	{
		const int MaxDepth = 3;
		static readonly string[] placeholders = { "UnityEngine.Sprite", "UnityEngine.AudioClip", "UnityEngine.Material", "UnityEngine.Texture", "UnityEngine.Mesh", "UnityEngine.AnimationClip" };
		static readonly Dictionary<string, string> concrete = new Dictionary<string, string>
		{
			{ "UnityEngine.Renderer", "UnityEngine.SpriteRenderer" }, { "UnityEngine.Texture", "UnityEngine.Texture2D" },
			{ "UnityEngine.Collider", "UnityEngine.BoxCollider" }, { "UnityEngine.Collider2D", "UnityEngine.BoxCollider2D" }
		};

		internal static void Fill(GameObject root)
		{
			List<Component> tree = new List<Component>();
			root.CollectTree(tree);
			foreach (Component c in tree) FillComponent(c, 0);
		}

		internal static void FillFrom(List<Component> components, int from)
		{
			for (int i = from; i < components.Count; i++) FillComponent(components[i], 0);
		}

		static void FillComponent(Component c, int depth)
		{
			if (!(c is MonoBehaviour mb) || Serialization.IsEngine(c.GetType()) || c.destroyed || mb.filled) return;
			mb.filled = true;
			FillFields(c, c, depth, 0);
		}

		static void FillFields(object target, Component owner, int depth, int nesting)
		{
			foreach (FieldInfo f in Serialization.Fields(target.GetType()))
			{
				object value = f.GetValue(target);
				object filledValue = FillValue(owner, f.Name, f.FieldType, value, depth, nesting);
				if (!ReferenceEquals(value, filledValue)) f.SetValue(target, filledValue);
			}
		}

		static object FillValue(Component owner, string name, Type t, object value, int depth, int nesting)
		{
			if (typeof(Object).IsAssignableFrom(t))
			{
				if (!ReferenceEquals(value, null)) return value;
				if (IsPlaceholder(t))
				{
					Object asset = (Object)Activator.CreateInstance(Concrete(t));
					asset.name = name;
					return asset;
				}
				if (t == typeof(GameObject)) return NewChild(owner, name).gameObject;
				if (t == typeof(Transform)) return NewChild(owner, name);
				if (!typeof(Component).IsAssignableFrom(t)) return null;
				Component found = owner.gameObject.FindInParents(t);
				if (found != null || depth >= MaxDepth) return found;
				Type type = Concrete(t);
				if (type == null) return null;
				Component made = NewChild(owner, name).gameObject.AddComponentOfType(type);
				FillComponent(made, depth + 1);
				return made;
			}
			if (t == typeof(string)) return value ?? "";
			if (value != null && !Serialization.IsPlainSerializable(t)) return value;
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (Serialization.IsPlainSerializable(t) && nesting < 5)
			{
				object plain = value ?? Serialization.New(t);
				FillFields(plain, owner, depth, nesting + 1);
				return plain;
			}
			return value;
		}

		static bool IsPlaceholder(Type t)
		{
			for (Type b = t; b != null; b = b.BaseType)
				if (Array.IndexOf(placeholders, b.FullName) >= 0) return true;
			return false;
		}

		// The type itself, or for an abstract one the usual concrete kind (else the first by name).
		static Type Concrete(Type t)
		{
			if (!t.IsAbstract) return t;
			if (concrete.TryGetValue(t.FullName, out string name) && t.Assembly.GetType(name) != null) return t.Assembly.GetType(name);
			Type best = null;
			foreach (Type c in t.Assembly.GetTypes())
				if (!c.IsAbstract && !c.ContainsGenericParameters && t.IsAssignableFrom(c) && (best == null || string.CompareOrdinal(c.FullName, best.FullName) < 0)) best = c;
			return best;
		}

		static Transform NewChild(Component owner, string name)
		{
			GameObject child = new GameObject(name);
			child.transform.SetParent(owner.transform, false);
			return child.transform;
		}
	}
}
