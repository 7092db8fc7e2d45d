// Stands in for HOTween's plugins: reaching a named field or property, and easing values of each type tweened.
using System;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween.Plugins
{
	internal sealed class PlugMember
	{
		readonly PropertyInfo propertyInfo;
		readonly FieldInfo fieldInfo;

		PlugMember(PropertyInfo propertyInfo, FieldInfo fieldInfo)
		{
			this.propertyInfo = propertyInfo;
			this.fieldInfo = fieldInfo;
		}

		internal Type type { get { return propertyInfo != null ? propertyInfo.PropertyType : fieldInfo.FieldType; } }

		// The public or private instance property or field of that name, on the type or a base type.
		internal static PlugMember Find(object target, string name)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				PropertyInfo p = t.GetProperty(name, flags);
				if (p != null && p.CanRead && p.CanWrite)
					return new PlugMember(p, null);
				FieldInfo f = t.GetField(name, flags);
				if (f != null)
					return new PlugMember(null, f);
			}
			Debug.LogWarning("HOTween: " + target.GetType().Name + " has no field or property \"" + name + "\" to tween");
			return null;
		}

		internal object Get(object target)
		{
			return propertyInfo != null ? propertyInfo.GetValue(target) : fieldInfo.GetValue(target);
		}

		internal void Set(object target, object value)
		{
			if (propertyInfo != null)
				propertyInfo.SetValue(target, value);
			else
				fieldInfo.SetValue(target, value);
		}

		// An end value of another number type (0 for a float) is taken as the member's type.
		internal object Convert(object value)
		{
			if (value != null && value.GetType() != type && value is IConvertible && type.IsPrimitive)
				return System.Convert.ChangeType(value, type);
			return value;
		}
	}

	internal static class PlugValue
	{
		internal static object Lerp(object a, object b, float f)
		{
			if (a is float fa)
				return fa + ((float)b - fa) * f;
			if (a is int ia)
				return (int)Math.Round(ia + ((int)b - ia) * (double)f, MidpointRounding.AwayFromZero);
			if (a is Vector3 va)
			{
				Vector3 vb = (Vector3)b;
				return new Vector3(va.x + (vb.x - va.x) * f, va.y + (vb.y - va.y) * f, va.z + (vb.z - va.z) * f);
			}
			if (a is Color ca)
			{
				Color cb = (Color)b;
				return new Color(ca.r + (cb.r - ca.r) * f, ca.g + (cb.g - ca.g) * f, ca.b + (cb.b - ca.b) * f, ca.a + (cb.a - ca.a) * f);
			}
			if (a is Quaternion qa)
			{
				// Euler angles, each the short way round.
				Vector3 ea = qa.eulerAngles, eb = ((Quaternion)b).eulerAngles;
				return Quaternion.Euler(ea.x + Turn(ea.x, eb.x) * f, ea.y + Turn(ea.y, eb.y) * f, ea.z + Turn(ea.z, eb.z) * f);
			}
			throw new NotSupportedException("HOTween: cannot tween a " + a.GetType().Name);
		}

		static float Turn(float from, float to)
		{
			float d = (to - from) % 360f;
			if (d > 180f) d -= 360f;
			if (d < -180f) d += 360f;
			return d;
		}
	}
}
