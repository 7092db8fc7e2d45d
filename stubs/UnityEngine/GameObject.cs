// Stands in for UnityEngine.GameObject: components, active state, tag, layer and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool dontDestroyOnLoad;
		internal bool isPrefab;
		readonly Transform ownTransform;
		string ownTag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			ownTransform = new Transform();
			ownTransform.owner = this;
			components.Add(ownTransform);
			Engine.Register(this);
		}

		public Transform transform { get { return ownTransform; } }

		public GameObject gameObject { get { return this; } }

		public int layer { get; set; }

		public string tag
		{
			get { return ownTag; }
			set { ownTag = value ?? "Untagged"; }
		}

		public bool activeSelf { get { return activeSelfFlag; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = ownTransform; t != null; t = t.parent)
					if (!t.gameObject.activeSelfFlag || t.gameObject.isPrefab) return false;
				return !destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) return;
			bool parentActive = ownTransform.parent == null ? !isPrefab : ownTransform.parent.gameObject.activeInHierarchy;
			activeSelfFlag = value;
			if (parentActive && !isPrefab) Engine.OnActiveChanged(this, value);
		}

		internal Component AddComponentOfType(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.owner = this;
			components.Add(c);
			Engine.OnComponentAdded(c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponentOfType(typeof(T)); }

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (!c.destroyed && c is T t) return t;
			return default(T);
		}

		public T GetComponentInChildren<T>()
		{
			List<T> list = new List<T>();
			Collect(list, false, true);
			return list.Count > 0 ? list[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(list, includeInactive, false);
			return list.ToArray();
		}

		void Collect<T>(List<T> results, bool includeInactive, bool firstOnly)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in components)
				if (!c.destroyed && c is T t)
				{
					results.Add(t);
					if (firstOnly) return;
				}
			foreach (Transform child in ownTransform.children)
			{
				child.gameObject.Collect(results, includeInactive, firstOnly);
				if (firstOnly && results.Count > 0) return;
			}
		}

		// The first component of the type on this object or its parents.
		internal Component FindInParents(Type type)
		{
			for (Transform t = ownTransform; t != null; t = t.parent)
				foreach (Component c in t.gameObject.components)
					if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		// Every component of this object and its children, active or not.
		internal void CollectTree(List<Component> results)
		{
			results.AddRange(components);
			foreach (Transform child in ownTransform.children) child.gameObject.CollectTree(results);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Messages.SendToObject(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = ownTransform; t != null; t = t.parent)
				received |= Messages.SendToObject(t.gameObject, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		bool Broadcast(string methodName, object parameter)
		{
			if (!activeInHierarchy) return false;
			bool received = Messages.SendToObject(this, methodName, parameter);
			foreach (Transform child in ownTransform.children.ToArray())
				received |= child.gameObject.Broadcast(methodName, parameter);
			return received;
		}
	}
}
