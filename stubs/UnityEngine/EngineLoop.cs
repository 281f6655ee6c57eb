// Stand-in for the Unity player loop: the stand-in's own frame loop that the host steps (no Unity API),
// with the life cycle (Awake, OnEnable, Start, FixedUpdate, Update), Instantiate's copy and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        // Exceptions thrown by scripts, logged and passed over as Unity does.
        public static readonly List<Exception> exceptions = new List<Exception>();

        public static IReadOnlyList<GameObject> rootObjects
        {
            get { return roots; }
        }

        // Empties the scene, as entering play mode anew does.
        public static void Reset()
        {
            foreach (GameObject root in roots.ToArray())
            {
                MarkDestroyed(root);
            }
            roots.Clear();
            pendingDestroy.Clear();
            exceptions.Clear();
            Input.Reset();
            EventSystems.EventSystem.current.hovered = null;
            UnityEditor.AssetDatabase.assets.Clear();
        }

        // One frame: Start for the scripts new to it, one FixedUpdate and one Update each, then the
        // destructions asked during the frame.
        public static void Step()
        {
            List<Component> live = new List<Component>();
            foreach (GameObject root in roots.ToArray())
            {
                CollectActive(root, live);
            }
            foreach (Component component in live)
            {
                if (component is MonoBehaviour mono && Runs(mono) && !mono.started)
                {
                    mono.started = true;
                    Call(mono, "Start");
                }
            }
            // Each Step runs FixedUpdate exactly once, whereas Unity runs it on its own fixed
            // timestep, which can mean none or several calls in one frame.
            foreach (Component component in live)
            {
                if (component is MonoBehaviour mono && Runs(mono))
                {
                    Call(mono, "FixedUpdate");
                }
            }
            foreach (Component component in live)
            {
                if (component is MonoBehaviour mono)
                {
                    if (Runs(mono))
                    {
                        Call(mono, "Update");
                    }
                }
                else if (component != null && component.gameObject.activeInHierarchy)
                {
                    component.OnFrame(Time.deltaTime);
                }
            }
            Input.EndFrame();
            Object[] destroyNow = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            // Destroyed objects and their scripts get no OnDisable or OnDestroy call here, unlike
            // Unity, which calls both before removing them.
            foreach (Object obj in destroyNow)
            {
                if (obj is GameObject go)
                {
                    if (go.transform.parent != null)
                    {
                        go.transform.parent.children.Remove(go.transform);
                    }
                    roots.Remove(go);
                    MarkDestroyed(go);
                }
                else if (obj is Component component)
                {
                    component.gameObject.components.Remove(component);
                    component.destroyed = true;
                }
            }
        }

        private static bool Runs(MonoBehaviour mono)
        {
            return mono != null && mono.awoken && mono.enabled && mono.gameObject.activeInHierarchy;
        }

        private static void CollectActive(GameObject go, List<Component> live)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            live.AddRange(go.components);
            foreach (Transform child in go.transform.children.ToArray())
            {
                CollectActive(child.gameObject, live);
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component component in go.components)
            {
                component.destroyed = true;
            }
            foreach (Transform child in go.transform.children)
            {
                MarkDestroyed(child.gameObject);
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null && !pendingDestroy.Contains(obj))
            {
                pendingDestroy.Add(obj);
            }
        }

        // Finds a message method by name, private ones and those of base classes included.
        internal static void Call(MonoBehaviour mono, string message)
        {
            Type type = mono.GetType();
            string key = type.FullName + "." + message;
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[key] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(mono, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Awake(Component component)
        {
            if (component is MonoBehaviour mono)
            {
                if (!mono.awoken)
                {
                    mono.awoken = true;
                    Call(mono, "Awake");
                }
                if (mono.enabled && mono.gameObject.activeInHierarchy)
                {
                    Call(mono, "OnEnable");
                }
            }
            else
            {
                component.OnAwake();
            }
        }

        // Wakes an object that has just become active in the scene, and its active children.
        internal static void Activate(GameObject go)
        {
            foreach (Component component in go.components.ToArray())
            {
                if (go.activeInHierarchy && component != null)
                {
                    Awake(component);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.active && go.activeInHierarchy)
                {
                    Activate(child.gameObject);
                }
            }
        }

        // Unity's serializer gives a new script empty lists and arrays in place of null.
        internal static void InitSerialized(Component component)
        {
            foreach (FieldInfo field in SerializedFields(component.GetType()))
            {
                if (field.GetValue(component) == null)
                {
                    // Only arrays and List<> fields are filled here, whereas Unity's serializer
                    // also gives null fields of [Serializable] classes a new instance.
                    if (field.FieldType.IsArray)
                    {
                        field.SetValue(component, Array.CreateInstance(field.FieldType.GetElementType(), 0));
                    }
                    else if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        field.SetValue(component, Activator.CreateInstance(field.FieldType));
                    }
                }
            }
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Public fields marked [NonSerialized] are still taken here, whereas Unity
                    // skips them.
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && !field.IsInitOnly)
                    {
                        yield return field;
                    }
                }
            }
        }

        // Copies the hierarchy with each component's serialized state; references inside the copied
        // hierarchy point at the copy; listeners added at run time are not copied.
        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    foreach (FieldInfo field in SerializedFields(from.GetType()))
                    {
                        if (TryCopy(field.GetValue(from), field.FieldType, map, out object value))
                        {
                            field.SetValue(pair.Value, value);
                        }
                    }
                }
            }
            if (parent != null)
            {
                copy.transform.SetParent(parent, false);
            }
            else
            {
                roots.Add(copy);
            }
            if (position.HasValue)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation;
            }
            if (copy.activeInHierarchy)
            {
                Activate(copy);
            }
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name, false);
            go.active = source.active;
            map[source] = go;
            Transform from = source.transform;
            if (from is RectTransform rect)
            {
                // Only sizeDelta carries over to the copy's RectTransform, whereas Unity's
                // Instantiate also copies its anchors, pivot and other layout values.
                go.transform.ReplaceWith(new RectTransform { sizeDelta = rect.sizeDelta });
            }
            go.transform.localPosition = from.localPosition;
            go.transform.rotation = from.rotation;
            go.transform.localScale = from.localScale;
            map[from] = go.transform;
            for (int i = 1; i < source.components.Count; i++)
            {
                Component component = (Component)Activator.CreateInstance(source.components[i].GetType(), true);
                go.Attach(component);
                map[source.components[i]] = component;
            }
            foreach (Transform child in from.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParent(go.transform, false);
            }
            return go;
        }

        // Values Unity serializes: plain values, engine objects, lists and arrays of them, and
        // [Serializable] classes; anything else keeps the new object's own initial value.
        private static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            if (value == null || value is string || type.IsValueType)
            {
                return true;
            }
            if (value is Object obj)
            {
                copy = map.TryGetValue(obj, out Object mapped) ? mapped : obj;
                return true;
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                IList items = (IList)value;
                IList list = type.IsArray ? Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                {
                    if (!TryCopy(items[i], element, map, out object item))
                    {
                        return false;
                    }
                    if (type.IsArray)
                    {
                        list[i] = item;
                    }
                    else
                    {
                        list.Add(item);
                    }
                }
                copy = list;
                return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false))
            {
                copy = Activator.CreateInstance(type, true);
                // Only public fields of a [Serializable] class are copied here, whereas Unity also
                // copies its private fields marked [SerializeField].
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (TryCopy(field.GetValue(value), field.FieldType, map, out object fieldCopy))
                    {
                        field.SetValue(copy, fieldCopy);
                    }
                }
                return true;
            }
            return false;
        }
    }
}
