// Part of the Unity engine stand-in (Unity cannot run here): GameObject, a node of the scene with its components and active state.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Every constructed object is tracked in a static list, and script callbacks are driven here:
	/// activation changes pass OnEnable or OnDisable to scripts down the hierarchy, and destruction
	/// sends OnDestroy before marking each component destroyed.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfField = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			all.Add(this);
		}

		public Transform transform { get; private set; }

		/// <summary>
		/// The stub accepts any layer number, where Unity accepts only 0 to 31 and logs an error
		/// otherwise.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf { get { return activeSelfField; } }

		public bool activeInHierarchy
		{
			get { return activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public Collider collider { get { return GetComponent<Collider>(); } }

		public void SetActive(bool value)
		{
			if (activeSelfField == value) return;
			bool was = activeInHierarchy;
			activeSelfField = value;
			if (was != activeInHierarchy) ActiveChanged(!was);
		}

		// Sends OnEnable (with Awake the first time) or OnDisable down the part of the hierarchy that changed.
		internal void ActiveChanged(bool active)
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour m && !m.destroyed)
				{
					if (active) m.Activated();
					else m.Deactivated();
				}
			foreach (Transform child in transform.children.ToArray())
				if (child.gameObject.activeSelfField) child.gameObject.ActiveChanged(active);
		}

		// Runs Awake and OnEnable at once when the object is active.
		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour m)
			{
				PlayerLoop.behaviours.Add(m);
				m.Activated();
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t) return t;
			return default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			Collect(found, includeInactive);
			return found.ToArray();
		}

		private void Collect<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in components)
				if (c is T t) found.Add(t);
			foreach (Transform child in transform.children)
				child.gameObject.Collect(found, includeInactive);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		// Calls the method on every script of this object that has it, by reflection, as Unity does.
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			if (activeInHierarchy)
				foreach (Component c in components.ToArray())
					if (c is MonoBehaviour m && !m.destroyed)
					{
						KeyValuePair<MethodInfo, Type> method = MonoBehaviour.FindMethod(m.GetType(), methodName, value);
						if (method.Key == null) continue;
						received = true;
						m.Call(method.Key, method.Value == null ? null : new object[] { value });
					}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			if (activeInHierarchy) ActiveChanged(false);
			if (transform.parent != null) transform.parent.children.Remove(transform);
			transform.parentField = null;
			Destroyed();
		}

		private void Destroyed()
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour m && m.awoken && !m.destroyed) m.Send("OnDestroy");
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.Destroyed();
			foreach (Component c in components)
				c.destroyed = true;
			destroyed = true;
		}
	}
}
