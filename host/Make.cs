// The scene builders' small helpers: objects with components under a parent, cameras, buttons,
// sprites, animation clips and animators, prefabs, and serialized fields the code keeps private.
using System;
using System.Reflection;
using UnityEngine;

static class Make
{
	public static GameObject Obj(string name, Component parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent.transform, false);
		return go;
	}

	// A GameObject named N under P holding the component T.
	public static T Add<T>(string name, Component parent = null) where T : Component
	{
		return Obj(name, parent).AddComponent<T>();
	}

	// An object that lives across scenes.
	public static T Kept<T>(string name) where T : Component
	{
		T component = Add<T>(name);
		UnityEngine.Object.DontDestroyOnLoad(component.gameObject);
		return component;
	}

	// A SpriteRenderer showing a blank sprite named after the object.
	public static SpriteRenderer Sprite(string name, Component parent = null)
	{
		SpriteRenderer renderer = Add<SpriteRenderer>(name, parent);
		renderer.sprite = new Sprite { name = name };
		return renderer;
	}

	// A button: a sprite to see, a collider to touch, and T answering to the name the code checks.
	public static T Button<T>(string name, Component parent) where T : Button
	{
		SpriteRenderer renderer = Sprite(name, parent);
		renderer.gameObject.AddComponent<BoxCollider2D>();
		T button = renderer.gameObject.AddComponent<T>();
		button.buttonName = name;
		Renderers(button);
		return button;
	}

	// A prefab holding T at its root.
	public static T PrefabOf<T>(string name) where T : Component
	{
		T component = Add<T>(name);
		Prefab(component);
		return component;
	}

	// A clip: art, so only its length and its events, each (time, the function it calls).
	public static AnimationClip Clip(string name, float length, params (float time, string function)[] events)
	{
		AnimationEvent[] list = new AnimationEvent[events.Length];
		for (int i = 0; i < events.Length; i++)
			list[i] = new AnimationEvent { time = events[i].time, functionName = events[i].function };
		return new AnimationClip { name = name, length = length, events = list };
	}

	// An Animator on the object whose controller has these layers of clips, each played by the trigger or bool of its name.
	public static Animator Animator(Component owner, params AnimationClip[][] layers)
	{
		Animator animator = owner.gameObject.AddComponent<Animator>();
		animator.runtimeAnimatorController = new RuntimeAnimatorController { layers = layers };
		return animator;
	}

	// A BuildCircleMesh with the mesh it builds into.
	public static BuildCircleMesh CircleMesh(string name, Component parent = null)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>();
		return go.AddComponent<BuildCircleMesh>();
	}

	// Camera.main: orthographic, 100 pixels a unit.
	public static Camera MainCamera(Component parent = null)
	{
		Camera camera = Add<Camera>("Main Camera", parent);
		camera.tag = "MainCamera";
		camera.orthographic = true;
		camera.orthographicSize = Screen.height * 0.005f;
		camera.transform.position = new Vector3(0f, 0f, -10f);
		return camera;
	}

	// A tree marked as a prefab: never woken, its null references filled, its sprites set.
	public static GameObject Prefab(Component root)
	{
		EngineHost.MakePrefab(root.gameObject);
		Sprites(root.gameObject);
		Receivers(root.gameObject);
		return root.gameObject;
	}

	// The end of a scene build: the null references filled as the scene file would have, and every
	// SpriteRenderer without a sprite given a blank one, as the scene file gives each its sprite.
	public static void Done()
	{
		foreach (GameObject root in EngineHost.RootObjects())
		{
			EngineHost.Fill(root);
			Sprites(root);
			Receivers(root);
		}
	}

	// A button's receiver is left empty in the scene file (the button sends upwards): the fill's empty child goes.
	static void Receivers(GameObject root)
	{
		foreach (Button button in root.GetComponentsInChildren<Button>(true))
			if (button.receiverGameObject != null && button.receiverGameObject.transform.parent == button.transform && button.receiverGameObject.name == "receiverGameObject")
			{
				UnityEngine.Object.DestroyImmediate(button.receiverGameObject);
				button.receiverGameObject = null;
			}
	}

	static void Sprites(GameObject root)
	{
		foreach (SpriteRenderer renderer in root.GetComponentsInChildren<SpriteRenderer>(true))
			if (renderer.sprite == null)
				renderer.sprite = new Sprite { name = renderer.name };
	}

	// A serialized field the code keeps private.
	public static void Set(object target, string field, object value)
	{
		Field(target, field).SetValue(target, value);
	}

	// The owner's button fields, each "field=Name": a button of the field's type (a StandardButton
	// for a plain Button) under the owner, named as the code checks it.
	public static void Buttons(Component owner, params string[] fieldsAndNames)
	{
		foreach (string pair in fieldsAndNames)
		{
			string[] parts = pair.Split('=');
			FieldInfo field = Field(owner, parts[0]);
			SpriteRenderer renderer = Sprite(parts[1], owner);
			renderer.gameObject.AddComponent<BoxCollider2D>();
			Button button = (Button)AddOfType(renderer.gameObject, field.FieldType.IsAbstract ? typeof(StandardButton) : field.FieldType);
			button.buttonName = parts[1];
			Renderers(button);
			field.SetValue(owner, button);
		}
	}

	// An array the code indexes: count children (or placeholders) of the element type, named field 1..count;
	// a GameObject there is a sprite.
	public static void Children(Component owner, string fieldName, int count)
	{
		FieldInfo field = Field(owner, fieldName);
		Type type = field.FieldType.GetElementType();
		Array array = Array.CreateInstance(type, count);
		for (int i = 0; i < count; i++)
		{
			string name = fieldName + " " + (i + 1);
			if (type == typeof(GameObject))
				array.SetValue(Sprite(name, owner).gameObject, i);
			else if (typeof(Component).IsAssignableFrom(type))
				array.SetValue(AddOfType(Obj(name, owner), type), i);
			else
				array.SetValue(Activator.CreateInstance(type), i);
		}
		field.SetValue(owner, array);
	}

	// A button shows its own sprite; each SpriteRenderer field of it is a child of its own, named after the field.
	static void Renderers(Button button)
	{
		for (Type type = button.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (field.FieldType == typeof(SpriteRenderer) && (field.IsPublic || field.IsDefined(typeof(SerializeFieldAttribute), false)) && field.GetValue(button) == null)
					field.SetValue(button, Sprite(field.Name, button));
	}

	static Component AddOfType(GameObject go, Type type)
	{
		return (Component)typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(type).Invoke(go, null);
	}

	static FieldInfo Field(object target, string name)
	{
		for (Type type = target.GetType(); type != null; type = type.BaseType)
		{
			FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (field != null)
				return field;
		}
		throw new MissingFieldException(target.GetType().Name, name);
	}
}
