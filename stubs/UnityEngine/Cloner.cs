// Engine stand-in (UnityEngine): Instantiate's copy and the asset loader's fill, both by the
// engine's serialization rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	internal static class Cloner
	{
		/// <summary>
		/// Fields the engine serializes: public or [SerializeField], not static, of a type the
		/// serializer keeps (no delegates, dictionaries or plain classes without [Serializable]).
		/// </summary>
		internal static IEnumerable<FieldInfo> SerializedFields(Type type, Type stopAt)
		{
			for (Type t = type; t != null && t != stopAt && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && IsSerializable(f.FieldType))
						yield return f;
		}

		private static bool IsSerializable(Type type)
		{
			// An array or List whose elements are themselves arrays or Lists passes this check, so
			// such a field is serialized here, unlike Unity, whose serializer skips nested
			// collections.
			if (type.IsArray) return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(type.GetGenericArguments()[0]);
			// A field declared as object counts as serialized in this stub, unlike Unity, which
			// does not serialize System.Object fields.
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(object)) return true;
			if (typeof(Object).IsAssignableFrom(type)) return true;
			if (typeof(Delegate).IsAssignableFrom(type)) return false;
			return type.IsDefined(typeof(SerializableAttribute), false) || (type.IsValueType && type.Namespace == "UnityEngine");
		}

		internal static Object Clone(Object original, Transform parent)
		{
			GameObject root = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
			GameObject copy = CopyHierarchy(root, map);
			copy.name = root.name + "(Clone)";
			Transform t = copy.transform;
			t.SetParent(parent, false);
			t.position = root.transform.position;
			t.rotation = root.transform.rotation;
			foreach (KeyValuePair<Object, Object> pair in map.ToArray())
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
			if (!Engine.loading) Engine.AwakenAll(Engine.Subtree(copy).ToArray());
			return map[original];
		}

		private static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name, true);
			map[source] = copy;
			copy.tag = source.tag;
			copy.activeSelfValue = source.activeSelfValue;
			foreach (Component c in source.components)
			{
				Component cc;
				if (c is Transform)
				{
					Transform t = (Transform)Activator.CreateInstance(c.GetType(), true);
					Transform st = (Transform)c;
					t.localPosition = st.localPosition;
					t.localRotation = st.localRotation;
					t.localScale = st.localScale;
					if (t is RectTransform) ((RectTransform)t).sizeDelta = ((RectTransform)st).sizeDelta;
					cc = t;
				}
				else
				{
					cc = (Component)Activator.CreateInstance(c.GetType(), true);
				}
				copy.Attach(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject childCopy = CopyHierarchy(child.gameObject, map);
				childCopy.transform.SetParent(copy.transform, false);
			}
			return copy;
		}

		private static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializedFields(type, typeof(Component)))
				f.SetValue(target, CopyValue(f.GetValue(source), map));
		}

		private static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			// A null value is copied as null, so a [Serializable] class field left null stays null
			// in the copy, unlike Unity, whose serializer gives such a field a new default
			// instance.
			if (value == null) return null;
			Object obj = value as Object;
			if (obj != null)
			{
				Object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			Type type = value.GetType();
			if (type.IsArray)
			{
				Array source = (Array)value;
				Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++) copy.SetValue(CopyValue(source.GetValue(i), map), i);
				return copy;
			}
			if (value is IList && type.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) copy.Add(CopyValue(item, map));
				return copy;
			}
			if (type.IsValueType || type == typeof(string)) return value;
			object nested = Activator.CreateInstance(type, true);
			CopyFields(value, nested, type, map);
			return nested;
		}

		/// <summary>
		/// Fills an asset's serialized fields from a JSON object: numbers, booleans, strings, enums
		/// by name, arrays and [Serializable] classes.
		/// </summary>
		internal static void Fill(object target, JsonElement json)
		{
			foreach (FieldInfo f in SerializedFields(target.GetType(), typeof(Object)))
			{
				JsonElement value;
				if (json.TryGetProperty(f.Name, out value)) f.SetValue(target, Read(value, f.FieldType));
			}
		}

		private static object Read(JsonElement json, Type type)
		{
			if (json.ValueKind == JsonValueKind.Null) return null;
			if (type.IsEnum) return Enum.Parse(type, json.GetString());
			if (type == typeof(string)) return json.GetString();
			if (type == typeof(bool)) return json.GetBoolean();
			if (type.IsPrimitive) return Convert.ChangeType(json.GetDouble(), type);
			if (type.IsArray)
			{
				Type element = type.GetElementType();
				JsonElement[] items = json.EnumerateArray().ToArray();
				Array array = Array.CreateInstance(element, items.Length);
				for (int i = 0; i < items.Length; i++) array.SetValue(Read(items[i], element), i);
				return array;
			}
			object nested = Activator.CreateInstance(type, true);
			Fill(nested, json);
			return nested;
		}

		private sealed class ReferenceComparer : IEqualityComparer<Object>
		{
			internal static readonly ReferenceComparer Instance = new ReferenceComparer();
			public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
		}
	}
}
