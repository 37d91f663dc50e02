// Stand-in for Unity's engine: objects, components, the transform hierarchy, and the host's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) { return o != null && !o.destroyed; }

        internal virtual void Remove() { destroyed = true; }

        public static void Destroy(Object obj) { if (obj != null) Engine.pending.Add(obj); }
        public static void DestroyImmediate(Object obj) { if (obj != null) obj.Remove(); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = GameObjectOf(original);
            Dictionary<object, object> copies = new Dictionary<object, object>();
            GameObject copy = Copy(source, null, copies);
            // The copy's root is made active, unlike Unity, where cloning an inactive object gives
            // an inactive clone.
            copy.SetActive(true);
            // References into the copied hierarchy are pointed at their copies; List fields get fresh lists.
            foreach (Component c in copies.Values.OfType<Component>().Where(c => !(c is Transform)))
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(c);
                        if (value is IList list && value.GetType().IsGenericType)
                        {
                            IList fresh = (IList)Activator.CreateInstance(value.GetType());
                            foreach (object item in list)
                                fresh.Add(item != null && copies.ContainsKey(item) ? copies[item] : item);
                            field.SetValue(c, fresh);
                        }
                        else if (value != null && copies.ContainsKey(value))
                            field.SetValue(c, copies[value]);
                    }
            return (T)copies[original];
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original);
            GameObjectOf(copy).transform.position = position;
            GameObjectOf(copy).transform.rotation = rotation;
            return copy;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            T copy = Instantiate(original);
            GameObjectOf(copy).transform.SetParent(parent, false);
            return copy;
        }

        static GameObject GameObjectOf(Object o) { return o as GameObject ?? ((Component)o).gameObject; }

        static GameObject Copy(GameObject source, Transform parent, Dictionary<object, object> copies)
        {
            GameObject copy = new GameObject(source.name + (parent == null ? "(Clone)" : ""));
            copy.activeSelf = source.activeSelf;
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.SetParent(parent, false);
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                // MemberwiseClone copies every field, private and non-serialized ones included,
                // and shares arrays with the original because Instantiate renews only generic
                // lists; Unity's Instantiate gives the clone its own serialized arrays and leaves
                // non-serialized fields at their initial values.
                Component clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour behaviour)
                    behaviour.started = false;
                copy.components.Add(clone);
                copies[c] = clone;
            }
            foreach (Transform child in source.transform.children)
                Copy(child.gameObject, copy.transform, copies);
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf = true;
        public Transform transform { get; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Only sets the flag: no OnEnable or OnDisable is sent, and the object's coroutines keep
        /// running while it is inactive, whereas Unity stops them.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        internal override void Remove()
        {
            // No OnDestroy is sent to the removed components, unlike Unity.
            base.Remove();
            foreach (Component component in components)
                component.destroyed = true;
            foreach (Transform child in transform.children.ToList())
                child.gameObject.Remove();
            transform.SetParent(null, false);
            Engine.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        public T GetComponentInChildren<T>()
        {
            // Inactive children are searched too; Unity's GetComponentInChildren by default
            // returns only components on active objects.
            T found = GetComponent<T>();
            foreach (Transform child in transform.children)
                if (found == null)
                    found = child.GetComponentInChildren<T>();
            return found;
        }

        internal override void Remove()
        {
            base.Remove();
            gameObject.components.Remove(this);
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(string methodName)
        {
            IEnumerator routine = (IEnumerator)GetType().GetMethod(methodName, Engine.Flags).Invoke(this, null);
            if (routine.MoveNext())
                Engine.coroutines.Add((this, routine));
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform value, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
            // Only world position and rotation are kept; Unity also adjusts localScale to keep the
            // world scale.
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
            set { localPosition = parent == null ? value : parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parent == null ? local : parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(localRotation) * ((parent == null ? point : parent.InverseTransformPoint(point)) - localPosition);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }

        public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }

        public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }
    }

    /// <summary>The host's part: the scene and its frame loop.</summary>
    public static class Engine
    {
        internal const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pending = new List<Object>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();

        /// <summary>Runs one frame: Start before a behaviour's first Update, Update, coroutines, LateUpdate,
        /// then removes what Destroy marked.</summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            List<MonoBehaviour> behaviours = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            // Only Start, Update and LateUpdate are sent; Awake, OnEnable and FixedUpdate, which
            // Unity calls, never run here.
            foreach (MonoBehaviour b in behaviours.Where(b => !b.started).ToList())
            {
                b.started = true;
                Send(b, "Start");
            }
            var due = coroutines.ToList();
            foreach (MonoBehaviour b in behaviours)
                Send(b, "Update");
            // Each routine resumes once per frame whatever it yielded, so a yielded wait
            // instruction does not delay it as in Unity.
            foreach (var c in due)
                if (!c.owner || !c.routine.MoveNext())
                    coroutines.Remove(c);
            foreach (MonoBehaviour b in behaviours)
                Send(b, "LateUpdate");
            foreach (Object o in pending.ToList())
                o.Remove();
            pending.Clear();
        }

        static void Send(MonoBehaviour behaviour, string message)
        {
            if (behaviour)
                behaviour.GetType().GetMethod(message, Flags, null, Type.EmptyTypes, null)?.Invoke(behaviour, null);
        }

        /// <summary>Empties the scene and returns the host inputs to their defaults.</summary>
        public static void Reset()
        {
            objects.Clear();
            pending.Clear();
            coroutines.Clear();
            Screen.SetResolution(1920, 1080, false);
            Input.axes.Clear();
            Cursor.lockState = CursorLockMode.None;
        }
    }
}
