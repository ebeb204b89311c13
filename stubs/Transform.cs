// Stand-in for the game engine's Transform: a pose relative to the parent, scale ignored.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Vector3 localPos = Vector3.zero;
		internal Quaternion localRot = Quaternion.identity;
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent { get { return parentTransform; } set { SetParent(value); } }

		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

		public int childCount { get { return children.Count; } }

		// The world pose stays as it was.
		public void SetParent(Transform newParent) {
			Vector3 pos = position;
			Quaternion rot = rotation;
			bool was = gameObject.activeInHierarchy;
			if (parentTransform != null)
				parentTransform.children.Remove(this);
			parentTransform = newParent;
			if (newParent != null)
				newParent.children.Add(this);
			position = pos;
			rotation = rot;
			World.ActiveChanged(gameObject, was);
		}

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }

		public Vector3 position {
			get { return parentTransform == null ? localPos : parentTransform.rotation * localPos + parentTransform.position; }
			set { localPos = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public void LookAt(Vector3 target) {
			Vector3 dir = target - position;
			if (dir.sqrMagnitude > 1e-12f)
				rotation = Quaternion.LookRotation(dir);
		}

		public void LookAt(Transform target) { LookAt(target.position); }

		public Transform GetChild(int index) {
			if (index < 0 || index >= children.Count)
				throw new System.IndexOutOfRangeException("Transform child out of bounds");
			return children[index];
		}

		/// <summary>
		/// Only direct children whose name matches exactly are checked, whereas Unity's
		/// Transform.Find also accepts a slash-separated path to deeper descendants.
		/// </summary>
		public Transform Find(string childName) {
			foreach (Transform child in children)
				if (child.name == childName)
					return child;
			return null;
		}

		public int GetSiblingIndex() { return parentTransform == null ? 0 : parentTransform.children.IndexOf(this); }

		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }
	}
}
