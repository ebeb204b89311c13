// Stand-in for the game engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour): plain objects that the frame loop in Engine.cs drives. Not the engine itself.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		internal virtual bool IsDead { get { return destroyed; } }

		static bool Dead(Object o) { return (object)o == null || o.IsDead; }

		public static bool operator ==(Object a, Object b) {
			if (Dead(a) || Dead(b))
				return Dead(a) && Dead(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !Dead(o); }

		public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsDead; }

		public override int GetHashCode() { return base.GetHashCode(); }

		public override string ToString() { return name; }

		public static Object Instantiate(Object original) { return World.Clone(original, false, Vector3.zero, Quaternion.identity); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return World.Clone(original, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static void Destroy(Object obj) { World.Destroy(obj); }

		public static void DontDestroyOnLoad(Object obj) {
			GameObject go = obj as GameObject ?? (obj as Component).gameObject;
			// Marks the root of whatever object is given, whereas the engine keeps only root
			// objects and just warns for a child.
			go.transform.root.gameObject.kept = true;
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, prefab, kept;
		readonly Transform ownTransform;

		public GameObject(string name) {
			this.name = name;
			tag = "Untagged";
			ownTransform = new Transform();
			ownTransform.owner = this;
			components.Add(ownTransform);
			World.objects.Add(this);
		}

		public GameObject() : this("New Game Object") { }

		public string tag { get; set; }
		public Transform transform { get { return ownTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }

		// A prefab's hierarchy is never active: it stays outside the scene.
		public bool activeInHierarchy {
			get {
				if (!active || destroyed)
					return false;
				Transform p = ownTransform.parent;
				return p == null ? !prefab : p.gameObject.activeInHierarchy;
			}
		}

		internal bool InScene { get { return !destroyed && !transform.root.gameObject.prefab; } }

		public void SetActive(bool value) {
			if (active == value)
				return;
			bool was = activeInHierarchy;
			active = value;
			World.ActiveChanged(this, was);
		}

		public T GetComponent<T>() {
			foreach (Component c in components)
				if (c is T t && !c.destroyed)
					return t;
			return default(T);
		}

		public T[] GetComponents<T>() {
			List<T> found = new List<T>();
			foreach (Component c in components)
				if (c is T t && !c.destroyed)
					found.Add(t);
			return found.ToArray();
		}

		public T AddComponent<T>() where T : Component { return (T)World.AddComponent(this, typeof(T)); }

		public Component AddComponent(Type type) { return World.AddComponent(this, type); }

		/// <summary>
		/// Matches the whole name only; the engine also takes a path with slashes through the
		/// hierarchy.
		/// </summary>
		public static GameObject Find(string name) {
			foreach (GameObject go in World.objects)
				if (go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag) {
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>
		/// A tag that no object carries gives an empty array, where the engine throws for a tag
		/// that is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) {
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in World.objects)
				if (go.tag == tag && go.activeInHierarchy)
					found.Add(go);
			return found.ToArray();
		}
	}

	public class Component : Object {
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }

		internal override bool IsDead { get { return destroyed || owner.destroyed; } }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
	}

	public class Behaviour : Component {
		internal bool isEnabled = true;

		/// <summary>
		/// Setting this sends no OnEnable or OnDisable, unlike the engine.
		/// </summary>
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
	}

	public sealed class Coroutine {
		internal IEnumerator routine;
		internal float resumeAt;
		internal MonoBehaviour owner;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return World.StartCoroutine(this, routine); }

		// An enumerator that was never started matches no running coroutine, as in the engine.
		public void StopCoroutine(IEnumerator routine) { World.routines.RemoveAll(c => c.routine == routine); }

		public void StopAllCoroutines() { World.routines.RemoveAll(c => c.owner == this); }

		public static void print(object message) { Debug.Log(message); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }
}
