// Part of the Unity engine stand-in (Unity cannot run here): Behaviour, a component that can be enabled and disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool enabledField = true;

		public bool enabled
		{
			get { return enabledField; }
			set
			{
				if (enabledField == value) return;
				enabledField = value;
				EnabledChanged();
			}
		}

		internal virtual void EnabledChanged() {}
	}
}
