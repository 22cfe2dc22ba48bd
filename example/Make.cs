/*
 * Shorthand constructors for scene objects: Object creates, optionally parents and optionally
 * deactivates a GameObject, and Add, Text and Button build on it, each returning the new component
 * for further setup.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// Small builders the scenes use to lay out objects as the editor would.
public static class Make
{
	public static GameObject Object(string name, Transform parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		// Passing false keeps the child's local values rather than its world position.
		if (parent != null) go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
	{
		return Object(name, parent, active).AddComponent<T>();
	}

	public static Text Text(string name, Transform parent, string text = "")
	{
		Text t = Add<Text>(name, parent);
		t.text = text;
		return t;
	}

	public static Button Button(string name, Transform parent, UnityAction onClick)
	{
		Button b = Add<Button>(name, parent);
		b.onClick.AddListener(onClick);
		return b;
	}
}
