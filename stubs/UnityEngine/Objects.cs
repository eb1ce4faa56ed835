// Stand-in for Unity's object model: Object identity and destruction, GameObject, Component, Behaviour,
// MonoBehaviour and Transform, with the lifecycle Unity runs (Awake on add, Start before the first Update).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		string nameValue;

		public virtual string name
		{
			get => nameValue;
			set => nameValue = value;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public override bool Equals(object o) => o is Object obj ? this == obj : (o == null && destroyed);
		public override int GetHashCode() => base.GetHashCode();
		/// <summary>
		/// Unity's ToString gives the name followed by the type in parentheses; this stub gives the
		/// bare name.
		/// </summary>
		public override string ToString() => name;

		/// <summary>Destroyed at the end of the frame, as in Unity.</summary>
		public static void Destroy(Object obj)
		{
			if (!ReferenceEquals(obj, null))
			{
				HostLoop.pendingDestroy.Add(obj);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!ReferenceEquals(obj, null))
			{
				obj.DestroyNow();
			}
		}

		internal virtual void DestroyNow()
		{
			destroyed = true;
		}

		/// <summary>A copy of an asset or scene object; a GameObject is copied with its whole hierarchy.</summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			if (ReferenceEquals(original, null) || original.destroyed)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			if (original is GameObject go)
			{
				return (T)(Object)GameObject.CopyHierarchy(go);
			}
			return (T)original.Copy();
		}

		/// <summary>Copies this object's fields; assets with inner state deepen it.</summary>
		protected internal virtual Object Copy()
		{
			var copy = (Object)MemberwiseClone();
			copy.destroyed = false;
			return copy;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute
	{
		/// <summary>
		/// The header text is discarded here, while Unity keeps it in the attribute's header field
		/// for the Inspector.
		/// </summary>
		public HeaderAttribute(string header) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public override string name
		{
			get => gameObject.name;
			set => gameObject.name = value;
		}

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

		internal override void DestroyNow()
		{
			base.DestroyNow();
			// A Transform is left in the component list but still marked destroyed, so
			// DestroyImmediate on a Transform quietly voids it here; Unity refuses to destroy a
			// Transform and logs an error instead.
			if (gameObject != null && !(this is Transform))
			{
				gameObject.components.Remove(this);
			}
		}
	}

	public class Behaviour : Component
	{
		bool enabledValue = true;

		public bool enabled
		{
			get => enabledValue;
			set
			{
				enabledValue = value;
				OnEnabledChanged();
			}
		}

		internal virtual void OnEnabledChanged()
		{
		}
	}

	/// <summary>Unity calls Awake, Start, Update and LateUpdate by name.</summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		bool notifiedEnabled;

		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		internal void SendMessage(string message)
		{
			var key = (GetType(), message);
			if (!messages.TryGetValue(key, out var method))
			{
				method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				messages[key] = method;
			}
			method?.Invoke(this, null);
		}

		internal void Awaken()
		{
			if (!awoken && !destroyed)
			{
				awoken = true;
				SendMessage("Awake");
			}
			UpdateEnabledState();
		}

		internal override void OnEnabledChanged() => UpdateEnabledState();

		/// <summary>OnEnable and OnDisable, when being enabled and active in the scene changes.</summary>
		internal void UpdateEnabledState()
		{
			bool now = awoken && !destroyed && enabled && gameObject != null && !gameObject.isAsset && gameObject.activeInHierarchy;
			if (now != notifiedEnabled)
			{
				notifiedEnabled = now;
				SendMessage(now ? "OnEnable" : "OnDisable");
			}
		}

		internal override void DestroyNow()
		{
			destroyed = true;
			UpdateEnabledState();
			base.DestroyNow();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		bool activeSelfValue = true;

		/// <summary>Objects made while an asset loads (a prefab) are not in the scene.</summary>
		internal bool isAsset;

		public GameObject(string name)
		{
			this.name = name;
			isAsset = HostLoop.loadingAsset;
			var t = new Transform { gameObject = this };
			components.Add(t);
			if (!isAsset)
			{
				HostLoop.roots.Add(this);
			}
		}

		public Transform transform => (Transform)components[0];

		public int layer { get; set; }

		/// <summary>UI objects carry a RectTransform as their transform.</summary>
		internal RectTransform UseRectTransform()
		{
			if (components[0] is RectTransform existing)
			{
				return existing;
			}
			var old = transform;
			var rect = new RectTransform { gameObject = this, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
			Transform parent = old.parent;
			int index = parent == null ? -1 : parent.children.IndexOf(old);
			components[0] = rect;
			foreach (var child in old.children)
			{
				child.parentRef = rect;
				rect.children.Add(child);
			}
			if (index >= 0)
			{
				parent.children[index] = rect;
				rect.parentRef = parent;
			}
			return rect;
		}

		public bool activeSelf => activeSelfValue;

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					if (!t.gameObject.activeSelfValue)
					{
						return false;
					}
				}
				return !destroyed;
			}
		}

		public void SetActive(bool value)
		{
			activeSelfValue = value;
			if (value && !isAsset && activeInHierarchy)
			{
				AwakenHierarchy();
			}
			else if (!isAsset)
			{
				foreach (var c in AllComponents())
				{
					(c as MonoBehaviour)?.UpdateEnabledState();
				}
			}
		}

		internal void AwakenHierarchy()
		{
			foreach (var c in components.ToArray())
			{
				(c as MonoBehaviour)?.Awaken();
			}
			foreach (var child in transform.children.ToArray())
			{
				if (child.gameObject.activeSelfValue)
				{
					child.gameObject.AwakenHierarchy();
				}
			}
		}

		public T AddComponent<T>() where T : Component, new()
		{
			var c = new T { gameObject = this };
			components.Add(c);
			if (!isAsset && activeInHierarchy)
			{
				(c as MonoBehaviour)?.Awaken();
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components)
			{
				if (c is T t && !c.destroyed)
				{
					return t;
				}
			}
			return default(T);
		}

		/// <summary>
		/// The search ignores whether an object is active, unlike Unity's parameterless overload,
		/// which skips components on inactive objects.
		/// </summary>
		public T GetComponentInChildren<T>()
		{
			T found = GetComponent<T>();
			if (found != null)
			{
				return found;
			}
			foreach (var child in transform.children)
			{
				found = child.gameObject.GetComponentInChildren<T>();
				if (found != null)
				{
					return found;
				}
			}
			return default(T);
		}

		/// <summary>
		/// Components on inactive children are included here, while Unity's parameterless overload
		/// leaves them out.
		/// </summary>
		public T[] GetComponentsInChildren<T>() => AllComponents().OfType<T>().ToArray();

		/// <summary>Finds an active object by name anywhere in the scene.</summary>
		public static GameObject Find(string name)
		{
			foreach (var root in HostLoop.roots.ToArray())
			{
				var found = FindActive(root, name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		static GameObject FindActive(GameObject go, string name)
		{
			if (go.destroyed || !go.activeSelfValue)
			{
				return null;
			}
			if (go.name == name)
			{
				return go;
			}
			foreach (var child in go.transform.children)
			{
				var found = FindActive(child.gameObject, name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		internal override void DestroyNow()
		{
			if (destroyed)
			{
				return;
			}
			foreach (var child in transform.children.ToArray())
			{
				child.gameObject.DestroyNow();
			}
			destroyed = true;
			foreach (var c in components)
			{
				c.destroyed = true;
				(c as MonoBehaviour)?.UpdateEnabledState();
			}
			transform.SetParent(null);
			HostLoop.roots.Remove(this);
		}

		/// <summary>Copies the hierarchy with its components' fields; references inside it point to the copies.</summary>
		internal static GameObject CopyHierarchy(GameObject original)
		{
			var map = new Dictionary<Object, Object>();
			bool wasLoading = HostLoop.loadingAsset;
			HostLoop.loadingAsset = true;
			GameObject copy;
			try
			{
				copy = CopyObject(original, map);
			}
			finally
			{
				HostLoop.loadingAsset = wasLoading;
			}
			foreach (var pair in map)
			{
				if (pair.Value is Component c && !(c is Transform))
				{
					RemapFields(c, map);
				}
			}
			copy.name = original.name + "(Clone)";
			copy.MarkInScene();
			HostLoop.roots.Add(copy);
			if (copy.activeInHierarchy)
			{
				copy.AwakenHierarchy();
			}
			return copy;
		}

		static GameObject CopyObject(GameObject original, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(original.name) { activeSelfValue = original.activeSelfValue, layer = original.layer };
			map[original] = copy;
			if (original.transform is RectTransform rect)
			{
				copy.UseRectTransform().sizeDelta = rect.sizeDelta;
			}
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localRotation = original.transform.localRotation;
			copy.transform.localScale = original.transform.localScale;
			map[original.transform] = copy.transform;
			foreach (var c in original.components)
			{
				if (c is Transform || c.destroyed)
				{
					continue;
				}
				var cc = (Component)c.Copy();
				cc.gameObject = copy;
				if (cc is MonoBehaviour mb)
				{
					mb.awoken = false;
					mb.started = false;
				}
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (var child in original.transform.children)
			{
				var childCopy = CopyObject(child.gameObject, map);
				childCopy.transform.SetParent(copy.transform, false);
			}
			return copy;
		}

		static void RemapFields(Component c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
			{
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Only fields typed as a single Object are remapped, so arrays and lists still
					// point at the original's objects, whereas Unity also remaps serialized
					// collections. MemberwiseClone also carries over private fields that are not
					// serialized, which Unity's Instantiate would not copy.
					if (typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(c) is Object o && map.TryGetValue(o, out var mapped))
					{
						f.SetValue(c, mapped);
					}
				}
			}
		}

		void MarkInScene()
		{
			isAsset = false;
			foreach (var child in transform.children)
			{
				child.gameObject.MarkInScene();
			}
		}

		/// <summary>Every component of this object and its children, in hierarchy order.</summary>
		internal IEnumerable<Component> AllComponents()
		{
			foreach (var c in components.ToArray())
			{
				yield return c;
			}
			foreach (var child in transform.children.ToArray())
			{
				foreach (var c in child.gameObject.AllComponents())
				{
					yield return c;
				}
			}
		}
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentValue;

		internal Transform parentRef
		{
			set => parentValue = value;
		}

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get => parentValue;
			set => SetParent(value);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentValue != null)
				{
					t = t.parentValue;
				}
				return t;
			}
		}

		public int childCount => children.Count;

		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException here rather than
		/// Unity's UnityException.
		/// </summary>
		public Transform GetChild(int index) => children[index];

		public void SetParent(Transform newParent) => SetParent(newParent, true);

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			if (parentValue != null)
			{
				parentValue.children.Remove(this);
			}
			else
			{
				HostLoop.roots.Remove(gameObject);
			}
			parentValue = ReferenceEquals(newParent, null) ? null : newParent;
			if (parentValue != null)
			{
				parentValue.children.Add(this);
			}
			else if (!gameObject.isAsset && !gameObject.destroyed)
			{
				HostLoop.roots.Add(gameObject);
			}
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
			}
			if (parentValue != null && !gameObject.isAsset && gameObject.activeInHierarchy)
			{
				gameObject.AwakenHierarchy();
			}
		}

		public Vector3 position
		{
			get => parentValue == null ? localPosition : parentValue.TransformPoint(localPosition);
			set => localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => parentValue == null ? localRotation : parentValue.rotation * localRotation;
			set => localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value;
		}

		public Vector3 lossyScale => parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale);

		public Vector3 eulerAngles
		{
			get => rotation.eulerAngles;
			set => rotation = Quaternion.Euler(value);
		}

		public Vector3 forward => rotation * Vector3.forward;

		public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
		}

		public void Translate(Vector3 translation) => position += rotation * translation;

		public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

		public Vector3 InverseTransformVector(Vector3 v)
		{
			Vector3 local = Quaternion.Inverse(rotation) * v;
			Vector3 s = lossyScale;
			return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
		}

		public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);
	}
}
