// Part of the Unity engine stand-in (Unity cannot run here): Component, a part attached to a GameObject.
namespace UnityEngine
{
	/// <summary>
	/// Passes name, transform, component lookups and messages through to its GameObject, and
	/// DestroyNow drops it from that object's component list but refuses a Transform.
	/// </summary>
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public Collider collider { get { return gameObject.GetComponent<Collider>(); } }

		internal override string GetName() { return gameObject.name; }

		internal override void SetName(string value) { gameObject.name = value; }

		internal Component Copy() { return (Component)MemberwiseClone(); }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			gameObject.SendMessage(methodName, value, options);
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			if (this is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + name + "'.");
				return;
			}
			Removed();
			gameObject.components.Remove(this);
			destroyed = true;
		}

		internal virtual void Removed() {}
	}
}
