// Part of the Unity engine stand-in (Unity cannot run here): Object, the base of engine objects (fake-null once destroyed, Instantiate, Destroy, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private string _name = "";
		internal bool destroyed;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return _name; }

		internal virtual void SetName(string value) { _name = value; }

		// Unity's fake null: a destroyed object equals null and tests false.
		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a, bNull = !b;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : other == null && !this;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		// Destroys at the end of the frame (or t seconds later), as Unity does.
		public static void Destroy(Object obj, float t = 0f)
		{
			if (!ReferenceEquals(obj, null))
				PlayerLoop.destroys.Add(new KeyValuePair<Object, double>(obj, PlayerLoop.time + t));
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!ReferenceEquals(obj, null))
				obj.DestroyNow();
		}

		internal virtual void DestroyNow()
		{
			destroyed = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type, false);
			return found.Length > 0 ? found[0] : null;
		}

		// Components of live GameObjects, the inactive ones too if asked.
		internal static Object[] FindObjectsOfType(Type type, bool inactive)
		{
			var found = new List<Object>();
			foreach (GameObject go in GameObject.all)
			{
				if (go.destroyed || !(inactive || go.activeInHierarchy)) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
			}
			return found.ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Array.ConvertAll(FindObjectsOfType(typeof(T), false), o => (T)o);
		}

		public static Object Instantiate(Object original)
		{
			// Only a GameObject can be cloned here; any other Object throws InvalidCastException
			// at this cast, while Unity's Instantiate also takes a component, clones its whole
			// GameObject and returns the copied component.
			return Clone((GameObject)original);
		}

		// Unity's clone: the hierarchy with its components; references into the copied hierarchy
		// point at the copies, the rest of the serialized fields are copied as the serializer does.
		private static GameObject Clone(GameObject original)
		{
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(original, null, map);
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is MonoBehaviour from)
					CopyFields(from, pair.Value, map, 0);
			root.name = original.name + "(Clone)";
			if (original.activeSelf)
				root.SetActive(true);
			return root;
		}

		private static GameObject CloneTree(GameObject original, Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(original.name);
			go.activeSelfField = parent != null && original.activeSelf;
			go.layer = original.layer;
			map[original] = go;
			map[original.transform] = go.transform;
			Transform t = go.transform;
			t.parentField = parent;
			if (parent != null) parent.children.Add(t);
			t.localPosition = original.transform.localPosition;
			t.localRotation = original.transform.localRotation;
			t.localScale = original.transform.localScale;
			foreach (Component c in original.components)
			{
				if (c is Transform) continue;
				// Engine components are copied whole; scripts get new instances whose fields are copied below.
				Component copy = c is MonoBehaviour ? (Component)Activator.CreateInstance(c.GetType(), true) : c.Copy();
				copy.gameObject = go;
				if (copy is MonoBehaviour m)
				{
					m.enabledField = ((MonoBehaviour)c).enabledField;
					PlayerLoop.behaviours.Add(m);
				}
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in original.transform.children)
				CloneTree(child.gameObject, t, map);
			return go;
		}

		private static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
		{
			for (Type type = from.GetType(); type != null && type.Assembly != typeof(Object).Assembly; type = type.BaseType)
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && Serialized(f.FieldType))
						f.SetValue(to, CloneValue(f.GetValue(from), map, depth));
		}

		private static bool Serialized(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Serialized(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
			// Any value type counts as serialized in this stub, so every struct field is copied,
			// while Unity serializes custom structs only when they are marked Serializable.
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t));
		}

		private static object CloneValue(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null || value is string || value.GetType().IsValueType) return value;
			if (value is Object o) return map.TryGetValue(o, out object copy) ? copy : o;
			if (depth > 7) return value;
			if (value is Array array)
			{
				var a = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < a.Length; i++) a.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
				return a;
			}
			if (value is IList list)
			{
				var l = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) l.Add(CloneValue(item, map, depth + 1));
				return l;
			}
			object plain = Activator.CreateInstance(value.GetType(), true);
			CopyFields(value, plain, map, depth + 1);
			return plain;
		}
	}
}
