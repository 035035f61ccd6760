// Stand-in for Unity's engine (UnityEngine): objects, components, behaviours and the transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute {}
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute {}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object {
		private string objectName;

		public virtual string name {
			get { return objectName; }
			set { objectName = value; }
		}

		public static implicit operator bool (Object o) {
			return !ReferenceEquals(o, null);
		}

		public static bool operator == (Object a, Object b) {
			return ReferenceEquals(a, b);
		}

		public static bool operator != (Object a, Object b) {
			return !ReferenceEquals(a, b);
		}

		public override bool Equals (object o) {
			return ReferenceEquals(this, o);
		}

		public override int GetHashCode () {
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		// Components of active objects, in creation order.
		public static T[] FindObjectsOfType<T> () {
			return EngineLoop.objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		private readonly Transform ownTransform;
		private bool active = true;
		public string tag = "Untagged";

		public GameObject (string name) {
			this.name = name;
			ownTransform = new Transform();
			ownTransform.gameObject = this;
			components.Add(ownTransform);
			EngineLoop.objects.Add(this);
		}

		public Transform transform {
			get { return ownTransform; }
		}

		public bool activeSelf {
			get { return active; }
		}

		public bool activeInHierarchy {
			get { return active && (ownTransform.parent == null || ownTransform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive (bool value) {
			if (active == value) {
				return;
			}
			bool before = activeInHierarchy;
			active = value;
			if (before != activeInHierarchy) {
				EngineLoop.ActivationChanged(this, !before);
			}
		}

		public T AddComponent<T> () where T : Component, new() {
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			EngineLoop.Added(component);
			return component;
		}

		public T GetComponent<T> () {
			foreach (Component c in components) {
				if (c is T found) {
					return found;
				}
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T> (bool includeInactive = false) {
			List<T> found = new List<T>();
			Collect(this, found, includeInactive);
			return found.ToArray();
		}

		private static void Collect<T> (GameObject go, List<T> found, bool includeInactive) {
			if (!includeInactive && !go.activeInHierarchy) {
				return;
			}
			found.AddRange(go.components.OfType<T>());
			foreach (Transform child in go.transform.children.ToList()) {
				Collect(child.gameObject, found, includeInactive);
			}
		}

		/// <summary>
		/// The options are ignored, so a missing receiver passes silently even with
		/// RequireReceiver; Unity logs an error in that case.
		/// </summary>
		public void BroadcastMessage (string methodName, SendMessageOptions options) {
			foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>()) {
				mb.Send(methodName);
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }

		public Transform transform {
			get { return gameObject.transform; }
		}

		public override string name {
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public string tag {
			get { return gameObject.tag; }
			set { gameObject.tag = value; }
		}

		public T GetComponent<T> () {
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInParent<T> () {
			for (Transform t = transform; t != null; t = t.parent) {
				if (t.gameObject.activeInHierarchy) {
					T found = t.gameObject.GetComponent<T>();
					if (found != null) {
						return found;
					}
				}
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T> (bool includeInactive = false) {
			return gameObject.GetComponentsInChildren<T>(includeInactive);
		}
	}

	public class Behaviour : Component {
		private bool isEnabled = true;

		public bool enabled {
			get { return isEnabled; }
			set {
				if (isEnabled == value) {
					return;
				}
				isEnabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && mb.awakened && gameObject.activeInHierarchy) {
					mb.Send(value ? "OnEnable" : "OnDisable");
				}
			}
		}
	}

	public class Transform : Component, IEnumerable {
		private Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		private Vector3 ownPosition;
		private Quaternion ownRotation = Quaternion.identity;

		public Vector3 localPosition {
			get { return ownPosition; }
			set { ownPosition = value; }
		}

		public Quaternion localRotation {
			get { return ownRotation; }
			set { ownRotation = value; }
		}

		public Vector3 position {
			get { return parent == null ? ownPosition : parent.position + parent.rotation * ownPosition; }
			set { ownPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
		}

		public Quaternion rotation {
			get { return parent == null ? ownRotation : parent.rotation * ownRotation; }
			set { ownRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 forward {
			get { return rotation * Vector3.forward; }
		}

		// As in Unity, a new parent keeps the world position and rotation.
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				if (parentTransform != null) {
					parentTransform.children.Remove(this);
				}
				parentTransform = value;
				if (value != null) {
					value.children.Add(this);
				}
				position = worldPosition;
				rotation = worldRotation;
			}
		}

		public Transform Find (string path) {
			Transform current = this;
			foreach (string part in path.Split('/')) {
				current = current.children.FirstOrDefault(c => c.name == part);
				if (current == null) {
					return null;
				}
			}
			return current;
		}

		public IEnumerator GetEnumerator () {
			return children.ToList().GetEnumerator();
		}
	}
}

// Unity's UI module: the game names the namespace but uses none of it.
namespace UnityEngine.UI {
	internal static class Module {}
}
