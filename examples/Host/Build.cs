// The host's small building helpers: objects, children, prefabs, and a filler that gives the plain
// field references that nothing navigates a placeholder object of their own.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Build {
	public static GameObject Obj(string name, Transform parent = null, string tag = null) {
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent);
		if (tag != null)
			go.tag = tag;
		return go;
	}

	public static GameObject Obj(string name, GameObject parent, string tag = null) {
		return Obj(name, parent.transform, tag);
	}

	public static GameObject At(GameObject go, float x, float y, float z) {
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	// A prefab hierarchy: made outside the scene, then registered under its Resources path.
	public static GameObject Prefab(string name, string path = null, string tag = null) {
		GameObject go = Engine.MakePrefab(new GameObject(name));
		if (tag != null)
			go.tag = tag;
		if (path != null)
			Engine.RegisterPrefab(path, go);
		return go;
	}

	public static GameObject Hidden(string name, GameObject parent) {
		GameObject go = Obj(name, parent == null ? null : parent.transform);
		go.SetActive(false);
		return go;
	}

	public static Text Label(string name, GameObject parent, string text = "", bool shown = true) {
		Text t = Obj(name, parent).AddComponent<Text>();
		t.text = text;
		t.enabled = shown;
		return t;
	}

	public static T Add<T>(GameObject go) where T : Component {
		return go.AddComponent<T>();
	}

	public static SphereCollider Sphere(GameObject go, float radius, bool trigger = false) {
		SphereCollider c = go.AddComponent<SphereCollider>();
		c.radius = radius;
		c.isTrigger = trigger;
		return c;
	}

	public static BoxCollider Box(GameObject go, Vector3 size, bool trigger = false) {
		BoxCollider c = go.AddComponent<BoxCollider>();
		c.size = size;
		c.isTrigger = trigger;
		return c;
	}

	// Every public field of an engine type left empty gets a child object named after it with that
	// component (or the child itself for a GameObject or Transform field).
	public static void Fill(Component c) {
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
			Type t = f.FieldType;
			if (!typeof(UnityEngine.Object).IsAssignableFrom(t) || t.Assembly != typeof(GameObject).Assembly || (UnityEngine.Object)f.GetValue(c) != null)
				continue;
			GameObject child = Obj(f.Name, c.transform);
			if (t == typeof(GameObject))
				f.SetValue(c, child);
			else if (t == typeof(Transform))
				f.SetValue(c, child.transform);
			else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
				f.SetValue(c, child.AddComponent(t));
		}
	}
}
