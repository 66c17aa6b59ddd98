// Part of the Unity engine stand-in (Unity cannot run here): Transform, the place of a GameObject in the hierarchy and in space.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform parentField;
		internal readonly List<Transform> children = new List<Transform>();
		private Vector3 _localPosition;
		private Quaternion _localRotation = Quaternion.identity;
		private Vector3 _localScale = Vector3.one;

		public bool hasChanged { get; set; }

		public Vector3 localPosition
		{
			get { return _localPosition; }
			set { _localPosition = value; hasChanged = true; }
		}

		public Quaternion localRotation
		{
			get { return _localRotation; }
			set { _localRotation = value; hasChanged = true; }
		}

		public Vector3 localScale
		{
			get { return _localScale; }
			set { _localScale = value; hasChanged = true; }
		}

		public Vector3 lossyScale
		{
			get { return parentField == null ? _localScale : Vector3.Scale(parentField.lossyScale, _localScale); }
		}

		/// <summary>
		/// Internal and read-only in this stub, while Unity's Transform.rotation is public and can
		/// be set.
		/// </summary>
		internal Quaternion rotation
		{
			get { return parentField == null ? _localRotation : parentField.rotation * _localRotation; }
		}

		public Vector3 position
		{
			get { return parentField == null ? _localPosition : parentField.position + parentField.rotation * Vector3.Scale(parentField.lossyScale, _localPosition); }
			set { localPosition = parentField == null ? value : Vector3.Divide(parentField.rotation.Inverse() * (value - parentField.position), parentField.lossyScale); }
		}

		// As in Unity, setting the parent keeps the world position, rotation and scale.
		public Transform parent
		{
			get { return parentField; }
			set
			{
				if (ReferenceEquals(value, parentField)) return;
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				bool was = gameObject.activeInHierarchy;
				if (parentField != null) parentField.children.Remove(this);
				parentField = value;
				if (value != null) value.children.Add(this);
				position = pos;
				localRotation = value == null ? rot : value.rotation.Inverse() * rot;
				localScale = value == null ? scale : Vector3.Divide(scale, value.lossyScale);
				if (was != gameObject.activeInHierarchy) gameObject.ActiveChanged(!was);
			}
		}
	}
}
