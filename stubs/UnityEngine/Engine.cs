// Stand-in for Unity's player loop: the host's handle to step frames, reset the scene and make prefab assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Engine
    {
        /// <summary>
        /// Each Step advances time by exactly this; Unity's player measures the real time each
        /// frame takes.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        // Every live GameObject (scene objects and prefab assets) in creation order.
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> pendingStart = new List<Component>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
        static float fixedAccumulator;
        internal static bool inEndOfFrame;
        internal static bool inFrame;

        static partial void PhysicsStep(float dt);
        static partial void ResetPhysics();
        static partial void ResetUI();
        static partial void ResetRendering();
        static partial void ResetMath();

        // A GameObject asset outside the scene: no messages, not found by Find*, kept across scene loads.
        public static GameObject MakePrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.isAsset = true;
            return go;
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames; i++)
                Step();
        }

        public static void Step()
        {
            Time.BeginFrame(FrameTime);
            inFrame = true;
            try
            {
                RunPendingStarts();
                fixedAccumulator += Time.deltaTime;
                float frameDelta = Time.deltaTime;
                while (Time.fixedDeltaTime > 0f && fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
                {
                    fixedAccumulator -= Time.fixedDeltaTime;
                    Time.deltaTime = Time.fixedDeltaTime;
                    Broadcast("FixedUpdate");
                    PhysicsStep(Time.fixedDeltaTime);
                    Time.deltaTime = frameDelta;
                }
                Broadcast("Update");
                RunCoroutines(Coroutine.Wait.Frame);
                Broadcast("LateUpdate");
                inEndOfFrame = true;
                RunCoroutines(Coroutine.Wait.EndOfFrame);
                inEndOfFrame = false;
                // Destroys wait until after end-of-frame coroutines here, so those still see
                // objects destroyed this frame; Unity destroys them after the update loop, before
                // rendering, and so before WaitForEndOfFrame resumes.
                RunDestroys();
                SceneManager.EndOfFrame();
                Input.EndFrame();
            }
            finally
            {
                inFrame = false;
                inEndOfFrame = false;
            }
        }

        public static void Reset()
        {
            // Components are only flagged destroyed, with no OnDisable or OnDestroy sent; a Unity
            // scene unload sends both.
            foreach (GameObject go in objects.ToArray())
            {
                foreach (Component c in go.components)
                    c.destroyed = true;
                go.destroyed = true;
            }
            objects.Clear();
            pendingStart.Clear();
            pendingDestroy.Clear();
            foreach (Coroutine co in coroutines)
                co.done = true;
            coroutines.Clear();
            fixedAccumulator = 0f;
            inFrame = inEndOfFrame = false;
            Time.ResetState();
            Input.ResetState();
            SceneManager.ResetState();
            PlayerPrefs.ResetState();
            Application.ResetState();
            Screen.ResetState();
            Resources.ResetState();
            ResetPhysics();
            ResetUI();
            ResetRendering();
            ResetMath();
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        // ---- messages ----

        internal static MethodInfo[] FindMethods(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!methodCache.TryGetValue(type, out byName))
                methodCache[type] = byName = new Dictionary<string, MethodInfo[]>();
            MethodInfo[] found;
            if (byName.TryGetValue(name, out found))
                return found;
            found = Array.Empty<MethodInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                List<MethodInfo> list = new List<MethodInfo>();
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                        list.Add(m);
                if (list.Count > 0)
                {
                    found = list.ToArray();
                    break;
                }
            }
            byName[name] = found;
            return found;
        }

        internal static bool HasMethod(Type type, string name)
        {
            return FindMethods(type, name).Length > 0;
        }

        // Calls the most-derived method of that name (0 or 1 parameter) on target; exceptions are logged as Unity does.
        internal static bool Send(object target, string name, object arg = null)
        {
            MethodInfo[] methods = FindMethods(target.GetType(), name);
            if (methods.Length == 0)
                return false;
            MethodInfo pick = null;
            foreach (MethodInfo m in methods)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && arg != null && ps[0].ParameterType.IsInstanceOfType(arg))
                {
                    pick = m;
                    break;
                }
                if (pick == null || (ps.Length == 0 && arg == null))
                    pick = m;
            }
            ParameterInfo[] pars = pick.GetParameters();
            object[] args = Array.Empty<object>();
            if (pars.Length == 1)
            {
                Type pt = pars[0].ParameterType;
                args = new object[] { arg != null && pt.IsInstanceOfType(arg) ? arg : (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
            }
            try
            {
                object result = pick.Invoke(target, args);
                MonoBehaviour mb = target as MonoBehaviour;
                // Any message that returns an IEnumerator runs as a coroutine here; Unity allows
                // this for Start and reports an error for Update, for instance.
                if (result is IEnumerator routine && mb != null)
                    mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        static bool IsEnabled(Component c)
        {
            Behaviour b = c as Behaviour;
            return b == null || b.enabled;
        }

        // Update-style message to enabled components of active scene objects that have started.
        static void Broadcast(string message)
        {
            // Targets follow creation order here; Unity orders scripts by its Script Execution
            // Order settings and otherwise gives no fixed order.
            List<Component> targets = new List<Component>();
            foreach (GameObject go in objects)
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c.started && HasMethod(c.GetType(), message))
                            targets.Add(c);
            foreach (Component c in targets)
                if (!c.destroyed && IsEnabled(c) && c.gameObject.activeInHierarchy)
                    Send(c, message);
        }

        static void RunPendingStarts()
        {
            bool ran = true;
            while (ran)
            {
                ran = false;
                foreach (Component c in pendingStart.ToArray())
                {
                    if (c.destroyed)
                    {
                        pendingStart.Remove(c);
                        continue;
                    }
                    if (!IsEnabled(c) || !c.gameObject.activeInHierarchy)
                        continue;
                    pendingStart.Remove(c);
                    c.started = true;
                    Send(c, "Start");
                    ran = true;
                }
            }
        }

        // ---- activation ----

        // The object has just become active in the hierarchy: Awake (first time) then OnEnable, per component, then children.
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.destroyed)
                    continue;
                if (!go.activeInHierarchy)
                    return;
                Wake(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf && go.activeInHierarchy)
                    Activate(child.gameObject);
        }

        // Awake (first time) then OnEnable, for a component whose object is active in the hierarchy.
        static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                if (HasMethod(c.GetType(), "Start"))
                    pendingStart.Add(c);
                else
                    c.started = true;
                Send(c, "Awake");
            }
            if (IsEnabled(c) && !c.enabledSent && !c.destroyed && c.gameObject.activeInHierarchy)
            {
                c.enabledSent = true;
                Send(c, "OnEnable");
            }
        }

        static void SendOnDisable(Component c)
        {
            if (!c.enabledSent)
                return;
            c.enabledSent = false;
            Send(c, "OnDisable");
        }

        // The object has just stopped being active in the hierarchy: OnDisable and its coroutines stop.
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                SendOnDisable(c);
                StopCoroutines(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf)
                    Deactivate(child.gameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.awoken || b.destroyed || !b.gameObject.activeInHierarchy)
                return;
            if (b.enabled)
                Wake(b);
            else
                SendOnDisable(b);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.gameObject.activeInHierarchy)
                Wake(c);
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void RunDestroys()
        {
            foreach (KeyValuePair<Object, float> kv in pendingDestroy.ToArray())
            {
                if (kv.Value > Time.time + 1e-5f)
                    continue;
                pendingDestroy.Remove(kv);
                DestroyNow(kv.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
                return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy)
                    Deactivate(go);
                DestroyTree(go);
                go.transform.DetachFromParent();
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                // Silently ignored here; Unity logs an error that a Transform cannot be destroyed
                // and the GameObject must be destroyed instead.
                if (c is Transform)
                    return;
                SendOnDisable(c);
                c.gameObject.components.Remove(c);
                Kill(c);
                return;
            }
            obj.destroyed = true;
            Send(obj, "OnDestroy");
        }

        static void DestroyTree(GameObject go)
        {
            if (go.destroyed)
                return;
            objects.Remove(go);
            go.destroyed = true;
            foreach (Component c in go.components.ToArray())
                Kill(c);
            foreach (Transform child in go.transform.children.ToArray())
                DestroyTree(child.gameObject);
        }

        static void Kill(Component c)
        {
            StopCoroutines(c);
            c.destroyed = true;
            if (c.awoken)
                Send(c, "OnDestroy");
        }

        // ---- coroutines ----

        internal static void StopCoroutines(Component owner)
        {
            foreach (Coroutine co in coroutines)
                if (ReferenceEquals(co.owner, owner))
                    co.done = true;
            coroutines.RemoveAll(co => ReferenceEquals(co.owner, owner));
        }

        static void RunCoroutines(Coroutine.Wait kind)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && co.wait == kind && co.Ready())
                    co.Advance();
            coroutines.RemoveAll(co => co.done);
        }
    }
}
