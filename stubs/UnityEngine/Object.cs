// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform): plain objects that the frame loop in EngineLoop drives.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World,
        Self
    }

    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        private static bool Alive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object x, Object y)
        {
            if (ReferenceEquals(y, null))
            {
                return !Alive(x);
            }
            if (ReferenceEquals(x, null))
            {
                return !Alive(y);
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            return other == null ? !Alive(this) : ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Gives the bare name, while Unity's ToString also appends the type in parentheses.
            return name;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return EngineLoop.Clone(original, null, null, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return EngineLoop.Clone(original, parent, null, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return EngineLoop.Clone(original, null, position, rotation);
        }

        public static void Destroy(Object obj)
        {
            EngineLoop.Destroy(obj);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        internal bool active = true;

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            if (inScene)
            {
                EngineLoop.roots.Add(this);
            }
        }

        public Transform transform { get; internal set; }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        // Active itself and in all its parents, ignoring whether it lies in the scene.
        internal bool ActiveChain
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.ActiveChain); }
        }

        public bool activeInHierarchy
        {
            get { return !destroyed && !transform.root.gameObject.isAsset && ActiveChain; }
        }

        /// <summary>
        /// Only a change to active reaches the engine here, through EngineLoop.Activate;
        /// deactivating makes no engine call, while Unity calls OnDisable on the object's enabled
        /// behaviours.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy)
            {
                EngineLoop.Activate(this);
            }
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.m_Type0) == null)
                {
                    AddComponent(require.m_Type0);
                }
            }
            if (type == typeof(RectTransform))
            {
                if (!(transform is RectTransform))
                {
                    transform.ReplaceWith(new RectTransform());
                }
                return transform;
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            EngineLoop.InitSerialized(component);
            Attach(component);
            if (activeInHierarchy)
            {
                EngineLoop.Awake(component);
            }
            return component;
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component component in components)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component component in components)
            {
                if (component is T t)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        // Self first, then the children depth first, over active objects only.
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            if (ActiveChain)
            {
                Collect(this, found);
            }
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> found)
        {
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children)
            {
                if (child.gameObject.active)
                {
                    Collect(child.gameObject, found);
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }

        // The engine's own side of a built-in component: when it first wakes and each frame.
        internal virtual void OnAwake()
        {
        }

        internal virtual void OnFrame(float deltaTime)
        {
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                // Only enabling calls a method here; disabling calls nothing, while Unity calls
                // OnDisable when an enabled, active behaviour is disabled.
                if (value && this is MonoBehaviour mono && mono.awoken && gameObject.activeInHierarchy)
                {
                    EngineLoop.Call(mono, "OnEnable");
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabled && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
    }

    public class Transform : Component
    {
        private Vector3 local;
        private Quaternion localRotationValue = Quaternion.identity;
        private Vector3 scale = Vector3.one;
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get { return parentTransform; }
        }

        public Vector3 localPosition
        {
            get { return local; }
            set { local = value; }
        }

        // A translation-only hierarchy: a child's world position is its parent's plus its local position.
        public Vector3 position
        {
            // Parent rotation and scale are ignored here; in Unity they also rotate and scale the
            // child's offset.
            get { return parentTransform == null ? local : parentTransform.position + local; }
            set { local = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Quaternion rotation
        {
            // Gives and sets the local rotation, while Unity's rotation is the world rotation
            // combined through all parents.
            get { return localRotationValue; }
            set { localRotationValue = value; }
        }

        public Vector3 localScale
        {
            get { return scale; }
            set { scale = value; }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
        }

        public Transform root
        {
            get { return parentTransform == null ? this : parentTransform.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform Find(string n)
        {
            // Matches only a direct child by its exact name, while Unity's Find also takes a path
            // of names split by slashes.
            return children.Find(child => child.name == n);
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            // Only the world position is kept when worldPositionStays is true; Unity also keeps
            // the world rotation and scale.
            Vector3 world = position;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            else
            {
                EngineLoop.roots.Remove(gameObject);
            }
            parentTransform = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            else if (!gameObject.isAsset)
            {
                EngineLoop.roots.Add(gameObject);
            }
            if (worldPositionStays)
            {
                position = world;
            }
        }

        // Moves the transform along its own axes, or along the world's.
        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.World ? translation : rotation * translation;
        }

        // Unity swaps a GameObject's Transform for a RectTransform when one is added.
        internal void ReplaceWith(Transform other)
        {
            other.local = local;
            other.localRotationValue = localRotationValue;
            other.scale = scale;
            other.parentTransform = parentTransform;
            if (parentTransform != null)
            {
                parentTransform.children[parentTransform.children.IndexOf(this)] = other;
            }
            other.children.AddRange(children);
            foreach (Transform child in children)
            {
                child.parentTransform = other;
            }
            other.gameObject = gameObject;
            gameObject.components[0] = other;
            gameObject.transform = other;
            destroyed = true;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            // Read-only here and equal to the local position, while Unity's anchoredPosition can
            // be set and is measured from the anchors.
            get { return localPosition; }
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// Holds one required type; Unity's RequireComponent also has constructors taking two or
        /// three types.
        /// </summary>
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        /// <summary>
        /// The text is dropped here, while Unity keeps it in the attribute's tooltip field.
        /// </summary>
        public TooltipAttribute(string tooltip)
        {
        }
    }
}
