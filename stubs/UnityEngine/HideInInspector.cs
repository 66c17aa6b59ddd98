// Part of the Unity engine stand-in (Unity cannot run here): HideInInspector, an editor marker with no effect here.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}
}
