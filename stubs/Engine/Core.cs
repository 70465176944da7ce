// Stand-in for UnityEngine's scene objects and their lifecycle (Object, GameObject, Component,
// Transform, Behaviour, MonoBehaviour, Time), plus EngineLoop: the entry the host and the tests
// use to run frames and send messages, which Unity itself does for a real game.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// No == overload here, unlike Unity, where a destroyed object compares equal to null; here a
    /// destroyed object stays non-null and only m_destroyed marks it.
    /// </summary>
    public class Object
    {
        public string name;

        internal bool m_destroyed;

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiate(original);
            Transform transform = copy is GameObject ? ((GameObject)copy).transform : ((Component)copy).transform;
            transform.position = position;
            transform.rotation = rotation;
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject)
                return ((GameObject)(Object)original).Clone(null) as T;
            Component component = original as Component;
            GameObject copy = component.gameObject.Clone(null);
            return copy.m_components[component.gameObject.m_components.IndexOf(component)] as T;
        }

        /// <summary>
        /// Destruction happens at once here, with OnDestroy called immediately, while Unity waits
        /// until the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null || obj.m_destroyed)
                return;
            if (obj is GameObject)
                ((GameObject)obj).DestroyObject();
            else if (obj is Transform)
                ((Transform)obj).gameObject.DestroyObject();
            else if (obj is Component)
                ((Component)obj).DestroyComponent();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject gameObject in EngineLoop.s_objects.ToArray())
            {
                if (!gameObject.activeInHierarchy)
                    continue;
                if (gameObject is T)
                    found.Add(gameObject as T);
                foreach (Component component in gameObject.m_components)
                    if (component is T)
                        found.Add(component as T);
            }
            return found.ToArray();
        }

        public override string ToString()
        {
            return name;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();

        private bool m_active = true;

        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            EngineLoop.s_objects.Add(this);
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_active; }
        }

        public bool activeInHierarchy
        {
            get { return m_active && !m_destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            m_active = value;
            if (activeInHierarchy)
                AwakeAll();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            if (activeInHierarchy)
                EngineLoop.AwakeBehaviour(component as MonoBehaviour);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in m_components)
                if (component is T)
                    return (T)(object)component;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component component in m_components)
                if (component is T)
                    found.Add((T)(object)component);
            return found.ToArray();
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            CollectInChildren(found);
            return found.ToArray();
        }

        private void CollectInChildren<T>(List<T> found)
        {
            if (!activeInHierarchy)
                return;
            found.AddRange(GetComponents<T>());
            foreach (Transform child in transform.m_children)
                child.gameObject.CollectInChildren(found);
        }

        private void Attach(Component component)
        {
            component.gameObject = this;
            component.name = name;
            m_components.Add(component);
        }

        private void AwakeAll()
        {
            foreach (Component component in m_components.ToArray())
                EngineLoop.AwakeBehaviour(component as MonoBehaviour);
            foreach (Transform child in transform.m_children.ToArray())
                if (child.gameObject.activeInHierarchy)
                    child.gameObject.AwakeAll();
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject copy = new GameObject(name + (parent == null ? "(Clone)" : string.Empty));
            copy.m_active = m_active;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            copy.transform.rotation = transform.rotation;
            copy.transform.parent = parent;
            foreach (Component component in m_components)
            {
                if (component is Transform)
                    continue;
                Component clone = component.CloneComponent();
                copy.Attach(clone);
            }
            foreach (Transform child in transform.m_children)
                child.gameObject.Clone(copy.transform);
            if (parent == null && copy.activeInHierarchy)
                copy.AwakeAll();
            return copy;
        }

        internal void DestroyObject()
        {
            foreach (Transform child in transform.m_children.ToArray())
                child.gameObject.DestroyObject();
            foreach (Component component in m_components.ToArray())
                component.DestroyComponent();
            transform.parent = null;
            m_destroyed = true;
            EngineLoop.s_objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }

        internal Component CloneComponent()
        {
            // MemberwiseClone copies fields shallowly, so a clone's references still point at the
            // original's objects and lists; Unity's Instantiate copies serialized fields and
            // points references within the copied hierarchy at the copies.
            Component clone = (Component)MemberwiseClone();
            MonoBehaviour behaviour = clone as MonoBehaviour;
            if (behaviour != null)
                behaviour.m_awoken = behaviour.m_started = false;
            return clone;
        }

        internal void DestroyComponent()
        {
            if (m_destroyed)
                return;
            EngineLoop.Call(this as MonoBehaviour, "OnDestroy");
            m_destroyed = true;
            gameObject.m_components.Remove(this);
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> m_children = new List<Transform>();

        private Transform m_parent;

        public Vector3 localPosition;

        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        /// <summary>
        /// A plain field that ignores the parent here, while in Unity rotation is the world
        /// rotation combined through the parents.
        /// </summary>
        public Quaternion rotation = Quaternion.identity;

        public Transform parent
        {
            get { return m_parent; }
            // Reparenting keeps localPosition, so the world position moves; Unity's parent setter
            // keeps the world position instead.
            set
            {
                if (m_parent != null)
                    m_parent.m_children.Remove(this);
                m_parent = value;
                if (m_parent != null)
                    m_parent.m_children.Add(this);
            }
        }

        public Vector3 position
        {
            // Only parent positions are added; unlike Unity, a parent's rotation and scale do not
            // change a child's world position.
            get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
            set { localPosition = m_parent == null ? value : value - m_parent.position; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.m_children)
                {
                    if (child.gameObject.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                    return null;
                current = next;
            }
            return current;
        }

        /// <summary>
        /// Adds straight to localPosition; Unity's Translate(Vector3) moves along the object's own
        /// axes, so the results differ once the object is rotated.
        /// </summary>
        public void Translate(Vector3 translation)
        {
            localPosition = localPosition + translation;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;

        internal bool m_started;
    }

    public static class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }

        /// <summary>
        /// Advances only by Step's delta, not with the wall clock as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get; internal set; }

        public static int frameCount { get; internal set; }
    }

    /// <summary>
    /// Not part of Unity: what the engine does between frames, for the host program and the tests.
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();

        private static readonly Dictionary<string, MethodInfo> s_messages = new Dictionary<string, MethodInfo>();

        /// <summary>
        /// Destroys every object and sets the clock back to zero.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject gameObject in s_objects.ToArray())
                if (gameObject.transform.parent == null)
                    gameObject.DestroyObject();
            s_objects.Clear();
            Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0f;
            Time.frameCount = 0;
            Application.quitRequested = false;
        }

        /// <summary>
        /// Runs one frame of the given length: Start for the behaviours that have not started,
        /// then FixedUpdate and Update for every active behaviour.
        /// </summary>
        public static void Step(float delta)
        {
            Time.deltaTime = delta;
            Time.time += delta;
            Time.realtimeSinceStartup += delta;
            Time.frameCount++;
            foreach (MonoBehaviour behaviour in ActiveBehaviours())
            {
                if (!behaviour.m_started && !behaviour.m_destroyed && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.m_started = true;
                    Call(behaviour, "Start");
                }
            }
            // FixedUpdate runs exactly once per Step here, whatever the delta; Unity runs it on
            // its own fixed timestep, zero or several times per frame, and also sends LateUpdate,
            // which this stub never does.
            foreach (MonoBehaviour behaviour in ActiveBehaviours())
                if (behaviour.m_started)
                    Call(behaviour, "FixedUpdate");
            foreach (MonoBehaviour behaviour in ActiveBehaviours())
                if (behaviour.m_started)
                    Call(behaviour, "Update");
        }

        /// <summary>
        /// Sends a message, such as OnApplicationPause(true), to every active behaviour.
        /// </summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour behaviour in ActiveBehaviours())
                Call(behaviour, message, args);
        }

        /// <summary>
        /// Unity follows Awake with OnEnable, and sends OnDisable on SetActive(false) or enabled =
        /// false; this stub never sends OnEnable or OnDisable.
        /// </summary>
        internal static void AwakeBehaviour(MonoBehaviour behaviour)
        {
            if (behaviour == null || behaviour.m_awoken)
                return;
            behaviour.m_awoken = true;
            Call(behaviour, "Awake");
        }

        internal static void Call(MonoBehaviour behaviour, string message, params object[] args)
        {
            if (behaviour == null)
                return;
            MethodInfo method = FindMessage(behaviour.GetType(), message, args.Length);
            if (method == null)
                return;
            try
            {
                method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                // As Unity does: the exception is logged and the other behaviours go on.
                Debug.LogError(e.InnerException);
            }
        }

        private static List<MonoBehaviour> ActiveBehaviours()
        {
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject gameObject in s_objects.ToArray())
            {
                if (!gameObject.activeInHierarchy)
                    continue;
                foreach (Component component in gameObject.m_components.ToArray())
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if (behaviour != null && behaviour.enabled && behaviour.m_awoken)
                        behaviours.Add(behaviour);
                }
            }
            return behaviours;
        }

        private static MethodInfo FindMessage(Type type, string message, int arguments)
        {
            string key = type.FullName + ":" + message + ":" + arguments;
            MethodInfo found;
            if (s_messages.TryGetValue(key, out found))
                return found;
            for (Type current = type; current != null && found == null; current = current.BaseType)
            {
                foreach (MethodInfo method in current.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == message && method.GetParameters().Length == arguments)
                    {
                        found = method;
                        break;
                    }
                }
            }
            s_messages[key] = found;
            return found;
        }
    }
}
