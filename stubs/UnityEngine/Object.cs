// Stand-in for the engine's objects: game objects with their components and transform hierarchy,
// cloning, and destruction, after which an object equals null.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		internal static int count;
		internal int id = ++count;
		internal bool destroyed;
		/// <summary>
		/// A component keeps its own name here, null unless set, whereas in Unity a component's
		/// name is its game object's name.
		/// </summary>
		public string name;

		internal virtual bool IsDestroyed { get { return destroyed; } }

		public int GetInstanceID() {
			return id;
		}

		/// <summary>
		/// A destroyed object equals null, and only null.
		/// </summary>
		public static bool operator ==(Object a, Object b) {
			bool aNull = (object)a == null || a.IsDestroyed, bNull = (object)b == null || b.IsDestroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public static implicit operator bool(Object o) {
			return o != null;
		}

		public override bool Equals(object o) {
			return ReferenceEquals(this, o);
		}

		public override int GetHashCode() {
			return id;
		}

		public static Object Instantiate(Object original) {
			// The cast means only a game object can be cloned here, while Unity also clones
			// starting from a component.
			Transform t = ((GameObject)original).transform;
			return Instantiate(original, t.position, t.rotation);
		}

		/// <summary>
		/// Clones the whole hierarchy into the scene, places it, then wakes its scripts.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject clone = ((GameObject)original).Clone(true);
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			foreach (MonoBehaviour b in clone.GetComponentsInChildren<MonoBehaviour>())
				Engine.Send(b, "Awake");
			return clone;
		}

		public static void Destroy(Object o) {
			Destroy(o, 0);
		}

		/// <summary>
		/// Takes effect at the end of the frame in which t seconds of game time have passed.
		/// </summary>
		public static void Destroy(Object o, float t) {
			Engine.pending.Add(new KeyValuePair<Object, float>(o, Time.time + t));
		}

		public static void DestroyImmediate(Object o) {
			o.Kill();
		}

		internal virtual void Kill() {
			destroyed = true;
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public int layer;
		public Transform transform;
		internal List<Component> components = new List<Component>();

		public GameObject(string name) : this(name, true) {
		}

		/// <summary>
		/// Templates read by Resources.Load stay out of the scene.
		/// </summary>
		internal GameObject(string name, bool inScene) {
			this.name = name;
			transform = new Transform();
			Add(transform);
			if (inScene)
				Engine.objects.Add(this);
		}

		internal void Add(Component c) {
			c.gameObject = this;
			// The transform stays out of components, so GetComponent<Transform> finds nothing
			// here, while Unity's returns the transform.
			if (c != transform)
				components.Add(c);
			Engine.collidersChanged = true;
		}

		internal GameObject Clone(bool inScene) {
			GameObject g = new GameObject(name, inScene);
			g.tag = tag;
			g.layer = layer;
			g.transform.localPosition = transform.localPosition;
			g.transform.localRotation = transform.localRotation;
			g.transform.localScale = transform.localScale;
			foreach (Component c in components)
				g.Add(c.Copy());
			foreach (Transform child in transform.children)
				child.gameObject.Clone(inScene).transform.SetParent(g.transform, false);
			return g;
		}

		internal override void Kill() {
			if (destroyed)
				return;
			destroyed = true;
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.Kill();
			if (transform.parent != null)
				transform.parent.children.Remove(transform);
			Engine.objects.Remove(this);
			Engine.collidersChanged = true;
		}

		public T GetComponent<T>() where T : Component {
			foreach (Component c in components)
				if (c is T)
					return (T)c;
			return null;
		}

		public T GetComponentInChildren<T>() where T : Component {
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>
		/// This object's components first, then its children's, depth first.
		/// </summary>
		public T[] GetComponentsInChildren<T>() where T : Component {
			List<T> list = new List<T>();
			foreach (Component c in components)
				if (c is T)
					list.Add((T)c);
			foreach (Transform child in transform.children)
				list.AddRange(child.gameObject.GetComponentsInChildren<T>());
			return list.ToArray();
		}

		public static GameObject Find(string name) {
			// Plain name match over the scene list, with no lookup by path through slashes as
			// Unity's Find has.
			return Engine.objects.Find(g => g.name == name);
		}

		public static GameObject FindGameObjectWithTag(string tag) {
			// A tag that matches no object gives null, and so does a tag that was never defined,
			// for which Unity throws instead.
			return Engine.objects.Find(g => g.tag == tag);
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		internal override bool IsDestroyed { get { return destroyed || gameObject == null; } }

		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>() where T : Component {
			return gameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : Component {
			return gameObject.GetComponentsInChildren<T>();
		}

		internal virtual Component Copy() {
			Component c = (Component)MemberwiseClone();
			c.id = ++count;
			return c;
		}
	}

	public class MonoBehaviour : Component {
		internal bool started;

		/// <summary>
		/// A fresh instance, so field initialisers run, with the public fields copied as the engine's
		/// serialisation copies them.
		/// </summary>
		internal override Component Copy() {
			Component c = (Component)Activator.CreateInstance(GetType());
			// Private fields marked SerializeField are not copied here, though Unity's cloning
			// carries them over.
			foreach (FieldInfo f in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				if (f.DeclaringType != typeof(Component))
					f.SetValue(c, f.GetValue(this));
			return c;
		}
	}

	public class Transform : Component {
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;
		Vector3 localSc = Vector3.one;
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localSc; } set { localSc = value; } }

		internal Vector3 lossyScale {
			get { return parentTransform == null ? localSc : Scale(parentTransform.lossyScale, localSc); }
		}

		static Vector3 Scale(Vector3 a, Vector3 b) {
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		public Vector3 position {
			get {
				if (parentTransform == null)
					return localPos;
				return parentTransform.position + parentTransform.rotation * Scale(parentTransform.lossyScale, localPos);
			}
			set {
				if (parentTransform == null) {
					localPos = value;
					return;
				}
				Vector3 l = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position), s = parentTransform.lossyScale;
				localPos = new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
			}
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		/// <summary>
		/// Setting the parent keeps the world position, rotation and scale.
		/// </summary>
		public Transform parent {
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		internal void SetParent(Transform p, bool keepWorld) {
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (parentTransform != null)
				parentTransform.children.Remove(this);
			parentTransform = p;
			if (p != null)
				p.children.Add(this);
			if (!keepWorld)
				return;
			position = pos;
			rotation = rot;
			Vector3 s = p == null ? Vector3.one : p.lossyScale;
			localSc = new Vector3(scale.x / s.x, scale.y / s.y, scale.z / s.z);
		}

		public Vector3 forward { get { return rotation * new Vector3(0, 0, 1); } }
		public Vector3 right { get { return rotation * new Vector3(1, 0, 0); } }

		public Transform Find(string name) {
			// Matches direct children by name only, with no lookup by path through slashes as
			// Unity's Transform.Find has.
			return children.Find(t => t.gameObject.name == name);
		}
	}
}
