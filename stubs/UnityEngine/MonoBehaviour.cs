// Part of the Unity engine stand-in (Unity cannot run here): MonoBehaviour, a script component: lifecycle messages by reflection and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		private static readonly Dictionary<(Type, string), List<KeyValuePair<MethodInfo, Type>>> methods = new Dictionary<(Type, string), List<KeyValuePair<MethodInfo, Type>>>();
		internal bool awoken, started, enableSent;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var coroutine = new Coroutine(this, routine);
			PlayerLoop.coroutines.Add(coroutine);
			coroutine.Advance();
			return coroutine;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in PlayerLoop.coroutines)
				if (c.owner == this && c.routine == routine) c.done = true;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.owner == this) routine.done = true;
		}

		/// <summary>
		/// Internal in this stub, while Unity's StopAllCoroutines is public, so scripts here cannot
		/// call it.
		/// </summary>
		internal void StopAllCoroutines()
		{
			foreach (Coroutine c in PlayerLoop.coroutines)
				if (c.owner == this) c.done = true;
		}

		internal void Activated()
		{
			if (destroyed || !gameObject.activeInHierarchy) return;
			if (!awoken)
			{
				awoken = true;
				Send("Awake");
			}
			if (enabledField && !enableSent && !destroyed && gameObject.activeInHierarchy)
			{
				enableSent = true;
				Send("OnEnable");
			}
		}

		internal void Deactivated()
		{
			if (enableSent)
			{
				enableSent = false;
				Send("OnDisable");
			}
			StopAllCoroutines();
		}

		internal override void EnabledChanged()
		{
			if (!enabledField && enableSent)
			{
				enableSent = false;
				Send("OnDisable");
			}
			else if (enabledField && awoken && !enableSent && gameObject.activeInHierarchy)
			{
				enableSent = true;
				Send("OnEnable");
			}
		}

		internal override void Removed()
		{
			Deactivated();
			if (awoken) Send("OnDestroy");
		}

		// Calls a message method if this script has one; an exception is logged, as Unity does.
		internal object Send(string message)
		{
			KeyValuePair<MethodInfo, Type> method = FindMethod(GetType(), message, null);
			return method.Key == null || method.Value != null ? null : Call(method.Key, null);
		}

		internal object Call(MethodInfo method, object[] args)
		{
			try
			{
				return method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}
		}

		// The most derived method of that name, of any access, taking no argument or one that fits the value
		// (with the type of its parameter, null when it takes none).
		internal static KeyValuePair<MethodInfo, Type> FindMethod(Type type, string name, object value)
		{
			List<KeyValuePair<MethodInfo, Type>> found;
			lock (methods)
				if (!methods.TryGetValue((type, name), out found))
				{
					methods[(type, name)] = found = new List<KeyValuePair<MethodInfo, Type>>();
					for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
						foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						{
							ParameterInfo[] p = m.GetParameters();
							if (m.Name == name && !m.IsGenericMethodDefinition && p.Length <= 1)
								found.Add(new KeyValuePair<MethodInfo, Type>(m, p.Length == 0 ? null : p[0].ParameterType));
						}
				}
			foreach (KeyValuePair<MethodInfo, Type> m in found)
				if (value == null ? m.Value == null : m.Value != null && m.Value.IsInstanceOfType(value)) return m;
			foreach (KeyValuePair<MethodInfo, Type> m in found)
				if (value == null ? !m.Value.IsValueType : m.Value == null) return m;
			return default(KeyValuePair<MethodInfo, Type>);
		}
	}
}
