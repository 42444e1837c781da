// Stand-in for the Unity engine: objects, components, the transform hierarchy and Instantiate/Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {

	public class Object {
		[NonSerialized] internal bool destroyed;
		string m_Name = "";

		public virtual string name { get { return m_Name; } set { m_Name = value; } }

		// Like Unity's, a destroyed object compares equal to null.
		public static bool operator == (Object a, Object b) {
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public static implicit operator bool (Object o) { return o != null; }
		public override bool Equals (object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode () { return RuntimeHelpers.GetHashCode(this); }
		public override string ToString () { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate (Object original) { return Cloner.Instantiate(original, null, null); }
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			return Cloner.Instantiate(original, position, rotation);
		}
		public static T Instantiate<T> (T original) where T : Object { return (T)Cloner.Instantiate(original, null, null); }

		// The object goes at the end of the frame; a GameObject takes its children with it.
		public static void Destroy (Object obj) { Engine.Destroy(obj); }
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		[NonSerialized] internal bool isAsset;
		Transform m_Transform;
		bool m_Active = true;

		public string tag = "Untagged";
		public int layer;

		public GameObject () : this("New Game Object") { }

		public GameObject (string name, params Type[] components) {
			this.name = name;
			bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
			Engine.Register(this);
			m_Transform = rect ? AddComponent<RectTransform>() : AddComponent<Transform>();
			foreach (Type t in components) {
				if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
			}
		}

		internal GameObject (bool bare) { }

		public Transform transform { get { return m_Transform; } internal set { m_Transform = value; } }
		public bool activeSelf { get { return m_Active; } }
		public bool activeInHierarchy {
			get { return m_Active && !destroyed && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// Only stores the flag. Unity also sends OnEnable or OnDisable, and Awake on first
		/// activation, to the object's behaviours; nothing is called here.
		/// </summary>
		public void SetActive (bool value) { m_Active = value; }

		public Component AddComponent (Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			Engine.Added(c);
			return c;
		}
		public T AddComponent<T> () where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent (Type type) {
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T GetComponent<T> () { return (T)(object)GetComponent(typeof(T)); }

		public T[] GetComponents<T> () {
			List<T> found = new List<T>();
			foreach (Component c in components) if (c is T && !c.destroyed) found.Add((T)(object)c);
			return found.ToArray();
		}

		/// <summary>
		/// Walks every descendant, active or not. Unity's form without arguments leaves out
		/// components on inactive objects.
		/// </summary>
		public T[] GetComponentsInChildren<T> () {
			List<T> found = new List<T>();
			Collect(m_Transform, found);
			return found.ToArray();
		}

		static void Collect<T> (Transform t, List<T> found) {
			foreach (Component c in t.gameObject.components) if (c is T && !c.destroyed) found.Add((T)(object)c);
			foreach (Transform child in t.children) Collect(child, found);
		}

		/// <summary>
		/// Does not check whether the object is active, unlike Unity, which sends no message to an
		/// inactive object.
		/// </summary>
		public void SendMessage (string methodName, object value, SendMessageOptions options) {
			bool received = false;
			foreach (Component c in components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && Engine.Call(b, methodName, value)) received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public class Component : Object {
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }

		public T GetComponent<T> () { return go.GetComponent<T>(); }
		public T[] GetComponents<T> () { return go.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T> () { return go.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component {
		/// <summary>
		/// A plain field here: unlike Unity, switching it sends no OnEnable or OnDisable.
		/// </summary>
		public bool enabled = true;
		public bool isActiveAndEnabled { get { return enabled && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour {
		[NonSerialized] internal bool awoken, started;

		// Calls the named method of this behaviour after time seconds.
		public void Invoke (string methodName, float time) { Engine.Invoke(this, methodName, time); }
	}

	public class Transform : Component, IEnumerable {
		internal Transform m_Parent;
		internal List<Transform> children = new List<Transform>();
		Vector3 m_LocalPosition;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		public Transform parent { get { return m_Parent; } set { SetParent(value); } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild (int index) { return children[index]; }
		public IEnumerator GetEnumerator () { return children.ToArray().GetEnumerator(); }
		public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }

		public void SetParent (Transform p) { SetParent(p, true); }
		public void SetParent (Transform p, bool worldPositionStays) {
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (m_Parent != null) m_Parent.children.Remove(this);
			m_Parent = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				m_LocalScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
			}
		}

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

		public Vector3 position {
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}
		public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }

		/// <summary>
		/// Read-only in this stub. In Unity, setting forward turns the transform to face that
		/// direction.
		/// </summary>
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint (Vector3 p) {
			Vector3 local = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return m_Parent == null ? local : m_Parent.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint (Vector3 p) {
			Vector3 local = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(m_LocalRotation) * (local - m_LocalPosition);
			return new Vector3(v.x / m_LocalScale.x, v.y / m_LocalScale.y, v.z / m_LocalScale.z);
		}

		public void Rotate (float xAngle, float yAngle, float zAngle) {
			m_LocalRotation = m_LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		public void LookAt (Vector3 worldPosition, Vector3 worldUp) {
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, worldUp);
		}
		public void LookAt (Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
	}

	/// <summary>Instantiate: copies a hierarchy with every component and its field values.</summary>
	static class Cloner {

		internal static Object Instantiate (Object original, Vector3? position, Quaternion? rotation) {
			GameObject src = original is Component ? ((Component)original).gameObject : (GameObject)original;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> made = new List<GameObject>();
			Shell(src.transform, map, made);
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				CopyFields(pair.Key, pair.Value, map);
			GameObject copy = (GameObject)map[src];
			copy.name = src.name + "(Clone)";
			copy.transform.m_Parent = null;
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			foreach (GameObject g in made) g.isAsset = false;
			Engine.RegisterTree(made);
			return (Object)map[original];
		}

		static void Shell (Transform t, Dictionary<object, object> map, List<GameObject> made) {
			GameObject g = new GameObject(true);
			map[t.gameObject] = g;
			made.Add(g);
			foreach (Component c in t.gameObject.components) {
				if (c.destroyed) continue;
				map[c] = Activator.CreateInstance(c.GetType(), true);
			}
			foreach (Transform child in t.children) Shell(child, map, made);
		}

		static void CopyFields (object from, object to, Dictionary<object, object> map) {
			for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					// Every field not marked NonSerialized is copied, private ones too. Unity's
					// Instantiate goes through serialization, so there a private field without
					// SerializeField comes out at its default.
					if (f.IsNotSerialized) continue;
					f.SetValue(to, Copy(f.GetValue(from), map));
				}
			}
		}

		// References into the copied hierarchy point at the copies; other values are copied deep, so a
		// copy shares no mutable state with its original.
		static object Copy (object v, Dictionary<object, object> map) {
			if (v == null) return null;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate || v is Type) return v;
			if (map.TryGetValue(v, out mapped)) return mapped;
			if (v is Array) {
				Array a = (Array)v, b = Array.CreateInstance(t.GetElementType(), a.Length);
				if (!t.IsValueType) map[v] = b;
				for (int i = 0; i < a.Length; i++) b.SetValue(Copy(a.GetValue(i), map), i);
				return b;
			}
			if (v is IList && t.IsGenericType) {
				IList b = (IList)Activator.CreateInstance(t);
				map[v] = b;
				foreach (object e in (IList)v) b.Add(Copy(e, map));
				return b;
			}
			object copy = t.IsValueType ? v : RuntimeHelpers.GetUninitializedObject(t);
			if (!t.IsValueType) map[v] = copy;
			for (Type bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType) {
				foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					object fv = f.GetValue(v);
					if (fv == null || f.FieldType.IsPrimitive || f.FieldType.IsEnum) {
						if (!t.IsValueType) f.SetValue(copy, fv);
						continue;
					}
					f.SetValue(copy, Copy(fv, map));
				}
			}
			return copy;
		}
	}
}
