// Part of the Unity engine stand-in: Transform (hierarchy, local and world position, rotation, scale).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		Vector3 m_localPosition, m_localScale = Vector3.one;
		Quaternion m_localRotation = Quaternion.identity;

		public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
		public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value; }
		public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
		public Matrix4x4 localToWorldMatrix
		{
			get { var m = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale); return m_parent == null ? m : m_parent.localToWorldMatrix * m; }
		}
		public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;
		public Vector3 position
		{
			get => m_parent == null ? m_localPosition : m_parent.localToWorldMatrix.MultiplyPoint3x4(m_localPosition);
			set => m_localPosition = m_parent == null ? value : m_parent.worldToLocalMatrix.MultiplyPoint3x4(value);
		}
		public Quaternion rotation
		{
			get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
			set => m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		public Transform parent { get => m_parent; set => SetParent(value, true); }
		public int childCount => m_children.Count;
		public Transform GetChild(int index) => m_children[index];
		/// <summary>
		/// Enumerates a copy of the child list taken when the foreach starts, so children added,
		/// removed or reparented inside the loop do not change what is visited; Unity's own
		/// enumerator reads childCount and GetChild live on each step.
		/// </summary>
		public IEnumerator GetEnumerator() => new List<Transform>(m_children).GetEnumerator();
		public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.m_parent) if (t == p) return true; return false; }

		public void SetParent(Transform parent) => SetParent(parent, true);
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == m_parent) return;
			for (var t = newParent; t != null; t = t.m_parent) if (t == this) { Debug.LogError("Transform.SetParent: a transform cannot be its own ancestor"); return; }
			Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
			bool was = m_gameObject.activeInHierarchy;
			m_parent?.m_children.Remove(this);
			m_parent = newParent;
			newParent?.m_children.Add(this);
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
				m_localScale = new Vector3(ps.x != 0 ? scale.x / ps.x : scale.x, ps.y != 0 ? scale.y / ps.y : scale.y, ps.z != 0 ? scale.z / ps.z : scale.z);
			}
			Engine.ActiveChanged(m_gameObject, was);
		}

		public Transform Find(string name)
		{
			Transform cur = this;
			foreach (var part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (var c in cur.m_children) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				cur = next;
			}
			return cur;
		}

		public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
		public Vector3 TransformDirection(Vector3 d) => rotation * d;

		public void Translate(Vector3 translation) => Translate(translation, Space.Self);
		public void Translate(Vector3 translation, Space relativeTo)
		{
			if (relativeTo == Space.World) position += translation; else position += TransformDirection(translation);
		}
		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);
		public void Translate(float x, float y, float z, Space relativeTo) => Translate(new Vector3(x, y, z), relativeTo);
		public void Rotate(Vector3 eulerAngles) => Rotate(eulerAngles, Space.Self);
		public void Rotate(Vector3 eulerAngles, Space relativeTo)
		{
			var q = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self) m_localRotation = m_localRotation * q; else rotation = q * rotation;
		}
		public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) => Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
		public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
		public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
		}

		internal override void CopyFrom(Component src)
		{
			var s = (Transform)src; m_localPosition = s.m_localPosition; m_localRotation = s.m_localRotation; m_localScale = s.m_localScale;
		}
	}
}
