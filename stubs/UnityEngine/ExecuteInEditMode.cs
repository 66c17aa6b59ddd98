// Part of the Unity engine stand-in (Unity cannot run here): ExecuteInEditMode, an editor marker with no effect here.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}
}
