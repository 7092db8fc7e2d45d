// Part of the engine stand-in: the object registry, the life cycle of scripts, destroys, scene loads and the frame loop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Engine
	{
		internal const float FrameTime = 1f / 60f;
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Component> deferred = new List<Component>();
		static readonly List<Object> toDestroy = new List<Object>();
		internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		static int deferDepth = 1; // nothing is awoken before the first scene is built
		static (string name, AsyncOperation op)? pendingScene;
		internal static string activeScene = "";
		internal static bool quitRequested;
		static bool begun;

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static List<GameObject> AllObjects()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in objects)
				if (!go.destroyed) list.Add(go);
			return list;
		}

		internal static List<Object> FindObjects(Type type)
		{
			List<Object> list = new List<Object>();
			foreach (GameObject go in objects)
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go.components)
					if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
			}
			return list;
		}

		// While deferred (a scene build, an Instantiate) new components wait; EndDefer wakes them in creation order.
		internal static int BeginDefer()
		{
			deferDepth++;
			return deferred.Count;
		}

		internal static void EndDefer(int from, bool fill)
		{
			if (fill) SceneFill.FillFrom(deferred, from);
			if (--deferDepth > 0) return;
			List<Component> wake = deferred.GetRange(from, deferred.Count - from);
			deferred.RemoveRange(from, deferred.Count - from);
			foreach (Component c in wake)
				if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy) Awake(mb);
		}

		internal static void OnComponentAdded(Component c)
		{
			if (c is MonoBehaviour mb) behaviours.Add(mb);
			if (deferDepth > 0) deferred.Add(c);
			else if (c is MonoBehaviour b && c.gameObject.activeInHierarchy) Awake(b);
		}

		static void Awake(MonoBehaviour mb)
		{
			mb.awoken = true;
			Messages.Call(mb, "Awake", null, false);
			if (mb.enabledSelf && !mb.destroyed && mb.gameObject.activeInHierarchy) Messages.Call(mb, "OnEnable", null, false);
		}

		static void Subtree(GameObject go, List<MonoBehaviour> list, bool activeOnly)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) list.Add(mb);
			foreach (Transform child in go.transform.children.ToArray())
				if (!activeOnly || child.gameObject.activeSelfFlag) Subtree(child.gameObject, list, activeOnly);
		}

		internal static void OnActiveChanged(GameObject go, bool active)
		{
			if (deferDepth > 0) return;
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			Subtree(go, list, true);
			foreach (MonoBehaviour mb in list)
			{
				if (mb.destroyed || mb.gameObject.activeInHierarchy != active) continue;
				if (active && !mb.awoken) Awake(mb);
				else if (mb.awoken && mb.enabledSelf) Messages.Call(mb, active ? "OnEnable" : "OnDisable", null, false);
			}
			if (!active) Coroutines.StopInactive();
		}

		internal static void OnEnabledChanged(Behaviour b)
		{
			if (deferDepth > 0 || !(b is MonoBehaviour mb) || !mb.awoken || !mb.gameObject.activeInHierarchy) return;
			Messages.Call(mb, mb.enabledSelf ? "OnEnable" : "OnDisable", null, false);
		}

		internal static void ScheduleDestroy(Object obj) { toDestroy.Add(obj); }

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				List<MonoBehaviour> list = new List<MonoBehaviour>();
				Subtree(go, list, false);
				foreach (MonoBehaviour mb in list)
					if (mb.awoken && mb.enabledSelf && mb.gameObject.activeInHierarchy) Messages.Call(mb, "OnDisable", null, false);
				foreach (MonoBehaviour mb in list)
					if (mb.awoken) Messages.Call(mb, "OnDestroy", null, false);
				go.transform.parent?.children.Remove(go.transform);
				MarkDestroyed(go);
			}
			else if (obj is Component c && !(obj is Transform))
			{
				if (c is MonoBehaviour mb && mb.awoken)
				{
					if (mb.enabledSelf && mb.gameObject.activeInHierarchy) Messages.Call(mb, "OnDisable", null, false);
					Messages.Call(mb, "OnDestroy", null, false);
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				if (c is MonoBehaviour m) behaviours.Remove(m);
			}
			else if (!(obj is Transform)) obj.destroyed = true;
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			objects.Remove(go);
			foreach (Component c in go.components)
			{
				c.destroyed = true;
				if (c is MonoBehaviour mb) behaviours.Remove(mb);
			}
			foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
		}

		static void RunDestroys()
		{
			Object[] due = toDestroy.ToArray();
			toDestroy.Clear();
			foreach (Object obj in due) DestroyNow(obj);
		}

		static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.enabledSelf && mb.gameObject.activeInHierarchy; }

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.started && mb.awoken && Live(mb))
				{
					mb.started = true;
					Messages.Call(mb, "Start", null, false);
				}
		}

		static void Send(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && Live(mb) && Messages.Has(mb, message)) Messages.Call(mb, message, null, false);
		}

		internal static void SendAll(string message, object value)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy && Messages.Has(mb, message)) Messages.Call(mb, message, value, false);
		}

		internal static void Frame()
		{
			Time.Advance(FrameTime);
			Input.BeginFrame();
			RunStarts();
			while (Time.fixedTimeNow + Time.fixedDeltaTime <= Time.scaledTime)
			{
				Time.fixedTimeNow += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				Send("FixedUpdate");
				Rigidbody.StepAll(Time.fixedDeltaTime);
				Time.inFixedStep = false;
			}
			RunStarts();
			Send("Update");
			Coroutines.Resume(false);
			Animator.StepAll(Time.deltaTime);
			Animation.StepAll(Time.deltaTime);
			Send("LateUpdate");
			ParticleSystem.StepAll(Time.deltaTime);
			Visibility.Check();
			Coroutines.Resume(true);
			RunDestroys();
			if (pendingScene != null)
			{
				var (name, op) = pendingScene.Value;
				pendingScene = null;
				LoadNow(name);
				if (op != null) op.isDone = true;
			}
		}

		internal static AsyncOperation RequestScene(string name, bool async)
		{
			AsyncOperation op = async ? new AsyncOperation() : null;
			pendingScene = (name, op);
			return op;
		}

		internal static void LoadNow(string name, bool first = false)
		{
			if (!first)
				foreach (GameObject go in AllObjects())
					if (go.transform.parent == null && !go.dontDestroyOnLoad && !Resources.IsRegistered(go)) DestroyNow(go);
			activeScene = name;
			int from = first ? 0 : BeginDefer();
			if (sceneBuilders.TryGetValue(name, out Action builder)) builder();
			else Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
			EndDefer(from, true);
		}

		internal static void FirstScene(string name)
		{
			LoadNow(name, !begun);
			begun = true;
		}
	}
}
