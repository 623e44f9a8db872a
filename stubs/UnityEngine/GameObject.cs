// Stand-in for UnityEngine.GameObject (active state, components with their messages, tags, layers, SendMessage, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformComponent;
        internal bool isAsset;
        internal bool dontDestroyOnLoad;
        bool active = true;
        string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components)
                AddComponent(t);
        }

        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            if (withTransform)
            {
                transformComponent = new Transform();
                transformComponent.gameObject = this;
                transformComponent.awoken = transformComponent.started = true;
                components.Add(transformComponent);
            }
            Engine.Register(this);
        }

        public Transform transform
        {
            get { return transformComponent; }
            internal set { transformComponent = value; }
        }

        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any integer is stored here, while Unity accepts only layers 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get { return tagName; }
            // Any string is accepted in this stub, unlike Unity, which throws a UnityException
            // when the tag is not defined in the tag manager.
            set { tagName = value; }
        }

        public bool CompareTag(string tag) { return tagName == tag; }

        public bool activeSelf { get { return active; } }

        // Prefab assets (and objects under them) are never active in the hierarchy.
        public bool activeInHierarchy { get { return ActiveChain && !Root.isAsset && !destroyed; } }

        internal bool ActiveChain
        {
            get
            {
                for (Transform t = transformComponent; t != null; t = t.parentTransform)
                    if (!t.gameObject.active)
                        return false;
                return true;
            }
        }

        internal GameObject Root { get { return transformComponent.root.gameObject; } }

        public void SetActive(bool value)
        {
            if (active == value || destroyed)
                return;
            bool was = activeInHierarchy;
            active = value;
            bool now = activeInHierarchy;
            if (!was && now)
                Engine.Activate(this);
            else if (was && !now)
                Engine.Deactivate(this);
        }

        internal void SetActiveSilently(bool value) { active = value; }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            // Only m_Type0 and m_Type1 are read here, while Unity's RequireComponent can name a
            // third type, which this stub would not add.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type r in new[] { req.m_Type0, req.m_Type1 })
                    if (r != null && !r.IsAbstract && GetComponent(r) == null)
                        AddComponent(r);
            if (typeof(Transform).IsAssignableFrom(type))
                return ReplaceTransform(type);
            Component c = (Component)Activator.CreateInstance(type, true);
            FillSerializedDefaults(c);
            c.gameObject = this;
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        // A Transform subclass (e.g. RectTransform) takes the place of the plain Transform.
        Transform ReplaceTransform(Type type)
        {
            if (transformComponent != null && type.IsInstanceOfType(transformComponent))
                return transformComponent;
            Transform t = (Transform)Activator.CreateInstance(type, true);
            t.gameObject = this;
            t.awoken = t.started = true;
            if (transformComponent != null)
            {
                t.TakeOver(transformComponent);
                transformComponent.destroyed = true;
                components[components.IndexOf(transformComponent)] = t;
            }
            else
                components.Insert(0, t);
            transformComponent = t;
            return t;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t && !c.destroyed)
                    return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed)
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
                if (c is T t && !c.destroyed)
                    list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        // Self first, then depth-first through the children; inactive objects only when asked.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.ActiveChain)
                return;
            foreach (Component c in go.components)
                if (c is T t && !c.destroyed)
                    list.Add(t);
            foreach (Transform child in go.transformComponent.children)
                Collect(child.gameObject, list, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            // There is no check for active objects here, unlike Unity, whose GetComponentInParent
            // skips components on inactive objects by default.
            for (Transform t = transformComponent; t != null; t = t.parentTransform)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default(T);
        }

        // Calls the named method on every MonoBehaviour of this object (disabled ones too, as Unity does).
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            // The object's active state is not checked in this stub, whereas Unity sends no
            // messages to inactive objects.
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour && !c.destroyed)
                    received |= Engine.Send(c, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            // Only exact names match here, while Unity's Find also treats a name containing '/' as
            // a path through the hierarchy.
            foreach (GameObject go in Engine.objects)
                if (go.name == name && go.activeInHierarchy)
                    return go;
            return null;
        }
    }
}
