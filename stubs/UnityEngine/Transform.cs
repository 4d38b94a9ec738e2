// Stand-in for Unity's Transform and RectTransform: a parent/child hierarchy with translation, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World }

	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 lpos, lscale = Vector3.one;
		Quaternion lrot = Quaternion.identity;

		internal Transform() { }

		public Vector3 localPosition { get => lpos; set => lpos = value; }
		public Quaternion localRotation { get => lrot; set => lrot = value.Normalized(); }
		public Vector3 localScale { get => lscale; set => lscale = value; }

		public Vector3 position
		{
			get => parentT == null ? lpos : parentT.TransformPoint(lpos);
			set => lpos = parentT == null ? value : parentT.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => parentT == null ? lrot : parentT.rotation * lrot;
			set => lrot = (parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value).Normalized();
		}
		internal Vector3 lossyScale => parentT == null ? lscale : Vector3.Scale(parentT.lossyScale, lscale);

		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = lpos + lrot * Vector3.Scale(lscale, p);
			return parentT == null ? v : parentT.TransformPoint(v);
		}
		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = parentT == null ? p : parentT.InverseTransformPoint(p);
			return Unscale(Quaternion.Inverse(lrot) * (v - lpos), lscale);
		}
		static Vector3 Unscale(Vector3 v, Vector3 s)
		{
			static float D(float a, float b) => b == 0 ? 0 : a / b;
			return new Vector3(D(v.x, s.x), D(v.y, s.y), D(v.z, s.z));
		}

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentT) return;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			bool was = go.activeInHierarchy;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				lscale = p == null ? ws : Unscale(ws, p.lossyScale);
			}
			Engine.ActiveChanged(go, was);
		}

		/// <summary>A direct child by name, inactive ones included.</summary>
		public Transform Find(string n) => children.Find(c => !c.destroyed && c.go._name == n);
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		public void Rotate(Vector3 eulers) => localRotation = lrot * Quaternion.Euler(eulers);
		public void Translate(float x, float y, float z, Space relativeTo) => position += new Vector3(x, y, z);
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
	}
}
