// Stand-in for Unity's Transform: a local position, rotation and scale under an optional parent.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform Parent;
		internal readonly List<Transform> Children = new List<Transform>();
		Vector3 LocalPos = Vector3.zero;
		Quaternion LocalRot = Quaternion.identity;
		Vector3 LocalScale = Vector3.one;

		public Vector3 localPosition { get { return LocalPos; } set { LocalPos = value; } }
		public Quaternion localRotation { get { return LocalRot; } set { LocalRot = value.normalized; } }
		public Vector3 localScale { get { return LocalScale; } set { LocalScale = value; } }
		public Vector3 localEulerAngles { get { return LocalRot.eulerAngles; } set { LocalRot = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return Parent == null ? LocalPos : Parent.TransformPoint(LocalPos); }
			set { LocalPos = Parent == null ? value : Parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return Parent == null ? LocalRot : Parent.rotation * LocalRot; }
			set { LocalRot = (Parent == null ? value : Quaternion.Inverse(Parent.rotation) * value).normalized; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// Multiplies scales axis by axis without regard to rotation; Unity derives it from the
		/// world matrix, so a rotated child under a non-uniform parent can differ.
		/// </summary>
		public Vector3 lossyScale { get { return Parent == null ? LocalScale : Vector3.Scale(Parent.lossyScale, LocalScale); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }

		public Transform parent { get { return Parent; } set { SetParent(value, true); } }
		public int childCount { get { return Children.Count; } }
		public Transform GetChild(int index) { return Children[index]; }
		public IEnumerator GetEnumerator() { return new List<Transform>(Children).GetEnumerator(); }
		/// <summary>
		/// A root gives 0 here; Unity gives its index among the scene's root objects.
		/// </summary>
		public int GetSiblingIndex() { return Parent == null ? 0 : Parent.Children.IndexOf(this); }

		public void SetParent(Transform parent) { SetParent(parent, true); }
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			Vector3 Pos = position, Scale = lossyScale;
			Quaternion Rot = rotation;
			Engine.Reparent(this, parent);
			if (worldPositionStays)
			{
				position = Pos;
				rotation = Rot;
				LocalScale = Parent == null ? Scale : new Vector3(Scale.x / Parent.lossyScale.x, Scale.y / Parent.lossyScale.y, Scale.z / Parent.lossyScale.z);
			}
		}

		public Vector3 TransformPoint(Vector3 point) { return position + rotation * Vector3.Scale(lossyScale, point); }
		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 S = lossyScale, P = Quaternion.Inverse(rotation) * (point - position);
			return new Vector3(P.x / S.x, P.y / S.y, P.z / S.z);
		}
		public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }

		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			if (relativeTo == Space.Self) localRotation = LocalRot * Quaternion.Euler(eulers);
			else rotation = Quaternion.Euler(eulers) * rotation;
		}
		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
		{
			if (relativeTo == Space.Self) rotation = rotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
	}
}
