// Stand-in for Unity's player loop: the objects alive, the messages that scripts declare,
// coroutines, Invoke, deferred destruction, cloning by Instantiate, and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs a single-threaded imitation of Unity's player loop over static lists. Each Frame
    /// advances time, calls Start once for each running script, and runs FixedUpdate as many times
    /// as the accumulated delta covers. It then runs Update, due Invokes, coroutines whose wait is
    /// met, LateUpdate, OnGUI, due destructions and load ticks, with event hooks between them.
    /// Messages are found by reflection, cached per type and name, and called with exceptions
    /// reported rather than thrown. While a scene builds, component wakes are held back until the
    /// build ends. Instantiate clones a hierarchy into shells, then copies serialized fields,
    /// remapping references to the cloned objects.
    /// </summary>
    internal static class Engine
    {
        internal const float Step = 0.02f;
        private static readonly List<GameObject> all = new List<GameObject>();
        private static readonly List<Behaviour> running = new List<Behaviour>();
        private static readonly HashSet<Behaviour> started = new HashSet<Behaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour owner, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
        private static readonly List<(Object obj, double due)> destroys = new List<(Object, double)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static List<Component> deferredWake;
        private static double fixedAccumulator;

        /// <summary>Hooks of the other stand-ins: before the scripts' Update (input), after it
        /// (tweens, audio), at the end of the frame, and on reset.</summary>
        internal static event Action FrameStarting, Updated, FrameEnded, Resetting;

        internal static int activeScene;
        internal static readonly List<(string name, Action build)> buildList = new List<(string, Action)>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        internal static bool quit;

        internal static void Register(GameObject g) { all.Add(g); g.sceneHandle = activeScene; }

        internal static IEnumerable<GameObject> Roots() => all.Where(g => !g.destroyed && g.transform.parent == null).ToList();
        internal static IEnumerable<GameObject> Hierarchy(GameObject g)
        {
            yield return g;
            foreach (Transform c in g.transform.children.ToList())
                foreach (GameObject d in Hierarchy(c.gameObject)) yield return d;
        }

        internal static IEnumerable<Object> Find(Type type, bool includeInactive) =>
            all.Where(g => !g.destroyed && (includeInactive || g.activeInHierarchy))
               .SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)).Cast<Object>().ToList();

        internal static IEnumerable<T> InChildren<T>(GameObject g, bool includeInactive)
        {
            if (!includeInactive && !g.activeInHierarchy) yield break;
            foreach (Component c in g.components.ToList())
                if (c is T t && !c.destroyed) yield return t;
            foreach (Transform child in g.transform.children.ToList())
                foreach (T t in InChildren<T>(child.gameObject, includeInactive)) yield return t;
        }

        internal static IEnumerable<T> InParent<T>(GameObject g)
        {
            for (Transform t = g.transform; t != null; t = t.parent)
                foreach (Component c in t.gameObject.components.ToList())
                    if (c is T r && !c.destroyed) yield return r;
        }

        internal static IEnumerable<RequireComponent> Required(Type type) => type.GetCustomAttributes<RequireComponent>(true);

        // ---- messages ----

        private static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .Where(m => m.Name == name && !m.IsGenericMethodDefinition).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                if (found != null) break;
            }
            methods[(type, name)] = found;
            return found;
        }

        /// <summary>Calls the message if the script declares it; an exception is logged, as Unity
        /// does, and the loop goes on. An IEnumerator result runs as a coroutine.</summary>
        internal static void Message(Object target, string name, params object[] args)
        {
            MethodInfo m = Method(target.GetType(), name);
            if (m == null) return;
            object[] pass = m.GetParameters().Length == 0 ? null : args.Take(m.GetParameters().Length).ToArray();
            if (pass != null && pass.Length < m.GetParameters().Length) return;
            object result;
            try { result = m.Invoke(target, pass); }
            catch (TargetInvocationException e) { Report(e.InnerException); return; }
            if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
        }

        internal static void Report(Exception e)
        {
            // Unlike Unity, which only logs, each reported exception is also kept in
            // EngineHost.Exceptions.
            EngineHost.Exceptions.Add(e);
            Debug.LogException(e);
        }

        internal static void Wake(Component c)
        {
            if (c.awoken || c.destroyed) return;
            if (deferredWake != null) { if (!deferredWake.Contains(c)) deferredWake.Add(c); return; }
            c.awoken = true;
            if (c is MonoBehaviour) Message(c, "Awake");
            if (c is Behaviour b && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy) Enable(b);
        }

        private static void Enable(Behaviour b)
        {
            if (running.Contains(b)) return;
            running.Add(b);
            if (b is MonoBehaviour) Message(b, "OnEnable");
        }

        private static void Disable(Behaviour b)
        {
            if (!running.Remove(b)) return;
            if (b is MonoBehaviour) Message(b, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b, bool value)
        {
            if (value) Enable(b); else Disable(b);
        }

        internal static void ActivationChanged(GameObject g, bool active)
        {
            foreach (Component c in g.components.ToList())
            {
                if (active)
                {
                    if (!c.awoken) Wake(c);
                    else if (c is Behaviour b && b.enabled) Enable(b);
                }
                else
                {
                    if (c is Behaviour b) Disable(b);
                    if (c is MonoBehaviour mb) StopCoroutines(mb);
                }
            }
            foreach (Transform child in g.transform.children.ToList())
                if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, active);
        }

        internal static bool IsRunning(Behaviour b) => running.Contains(b);

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        private static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0) { Finish(co); return; }
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); Finish(co); return; }
                if (co.done) return;
                if (!more) { co.stack.Pop(); continue; }
                int frame = Time.frameCount;
                switch (top.Current)
                {
                    case WaitForSeconds w:
                        double until = Time.timeExact + w.seconds - 1e-6;
                        co.waiting = () => Time.timeExact >= until;
                        return;
                    case Coroutine other:
                        co.waiting = () => other.done;
                        return;
                    case AsyncOperation op:
                        co.waiting = () => op.isDone;
                        return;
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    default:
                        // Every other yielded value, null included, resumes on a later frame.
                        // Unity instead resumes WaitForEndOfFrame at the end of the same frame,
                        // and WaitForFixedUpdate after the next FixedUpdate.
                        co.waiting = () => Time.frameCount > frame;
                        return;
                }
            }
        }

        private static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        internal static void StopCoroutine(Coroutine co) { if (co != null) Finish(co); }
        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.Where(c => ReferenceEquals(c.owner, owner)).ToList()) Finish(co);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay) => invokes.Add((owner, method, Time.timeExact + delay - 1e-6));
        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));

        // ---- destruction ----

        internal static void Destroy(Object obj, float delay)
        {
            if (obj is null || obj.destroyed) return;
            destroys.Add((obj, Time.timeExact + delay - 1e-6));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            switch (obj)
            {
                case GameObject g:
                    if (g.activeInHierarchy) ActivationChanged(g, false);
                    List<GameObject> gone = Hierarchy(g).ToList();
                    foreach (Component c in gone.SelectMany(d => d.components).ToList()) DestroyComponent(c, false);
                    foreach (GameObject d in gone)
                    {
                        foreach (Component c in d.components) c.destroyed = true;
                        d.destroyed = true;
                        all.Remove(d);
                    }
                    g.transform.parent?.children.Remove(g.transform);
                    break;
                case Transform:
                    DestroyNow(((Component)obj).gameObject);
                    break;
                case Component c:
                    DestroyComponent(c, true);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        private static void DestroyComponent(Component c, bool detach)
        {
            if (c is Behaviour b) Disable(b);
            if (c is MonoBehaviour mb) { StopCoroutines(mb); CancelInvoke(mb, null); }
            if (c.awoken && c is MonoBehaviour) Message(c, "OnDestroy");
            started.Remove(c as Behaviour);
            if (!detach) return;
            c.destroyed = true;
            c.owner.components.Remove(c);
        }

        // ---- cloning ----

        internal static Object Clone(Object original, Transform parent, bool worldStays, (Vector3 pos, Quaternion rot)? at)
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            GameObject root = CreateShell(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && from is not Transform) CopyFields(from, pair.Value, map);
            bool active = root.activeSelfState;
            root.activeSelfState = false;
            if (parent != null) root.transform.SetParent(parent, worldStays && at == null);
            if (at != null) { root.transform.position = at.Value.pos; root.transform.rotation = at.Value.rot; }
            root.activeSelfState = active;
            if (root.activeInHierarchy) ActivationChanged(root, true);
            return original is GameObject ? root : (Object)map[original];
        }

        private static GameObject CreateShell(GameObject source, Dictionary<object, object> map)
        {
            var g = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            g.activeSelfState = false;
            map[source] = g;
            map[source.transform] = g.transform;
            if (source.transform.GetType() != typeof(Transform))
            {
                var rt = (Transform)Activator.CreateInstance(source.transform.GetType(), true);
                rt.Attach(g);
                g.components[0] = rt;
                map[source.transform] = rt;
                CopyFields(source.transform, rt, map);
            }
            g.transform.localPosition = source.transform.localPosition;
            g.transform.localRotation = source.transform.localRotation;
            g.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components.Skip(1).Where(c => !c.destroyed))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(g);
                g.components.Add(copy);
                map[c] = copy;
                if (c is Behaviour b) ((Behaviour)copy).enabledField = b.enabled;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject cg = CreateShell(child.gameObject, map);
                cg.transform.SetParent(g.transform, false);
            }
            g.activeSelfState = source.activeSelf;
            return g;
        }

        private static readonly object Skip = new object();

        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Transform) || t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component)) break;
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || (!engineType && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))))) continue;
                    object v = CopyValue(f.GetValue(from), map);
                    if (v != Skip) f.SetValue(to, v);
                }
            }
        }

        private static object CopyValue(object v, Dictionary<object, object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out object c) ? c : o;
                case string: return v;
                case Array { Rank: > 1 }: return Skip; // Unity serializes no multidimensional array
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
            }
            Type type = v.GetType();
            if (type.IsValueType) return v;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)v) list.Add(CopyValue(item, map));
                return list;
            }
            if (type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type))
            {
                if (map.TryGetValue(v, out object done)) return done;
                object copy = Activator.CreateInstance(type, true);
                map[v] = copy;
                CopyFields(v, copy, map);
                return copy;
            }
            return Skip;
        }

        /// <summary>
        /// As Unity's serializer leaves them: a serialized string, list, array or [Serializable]
        /// object of a script is never null (object references stay null).
        /// </summary>
        internal static void InitSerialized(object target, int depth = 0)
        {
            if (depth > 7) return;
            for (Type t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    object v = f.GetValue(target);
                    Type ft = f.FieldType;
                    if (ft.IsArray && ft.GetArrayRank() > 1) continue;
                    if (v == null)
                    {
                        if (ft == typeof(string)) v = "";
                        else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                        else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
                        else if (ft.IsClass && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft) && !ft.IsAbstract) v = Activator.CreateInstance(ft, true);
                        else continue;
                        f.SetValue(target, v);
                    }
                    if (v is IList list) { foreach (object item in list) if (item != null && item.GetType().IsSerializable && !item.GetType().IsPrimitive && item is not string && item is not Object) InitSerialized(item, depth + 1); }
                    else if (ft.IsClass && ft.IsSerializable && v is not Object && v is not string && v is not Delegate) InitSerialized(v, depth + 1);
                }
        }

        // ---- the frame ----

        internal static void Frame()
        {
            Time.Advance();
            FrameStarting?.Invoke();
            foreach (Behaviour b in running.ToList())
                if (b is MonoBehaviour && IsRunning(b) && started.Add(b)) Message(b, "Start");
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-7)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Each("FixedUpdate");
            }
            Each("Update");
            foreach (var i in invokes.Where(i => Time.timeExact >= i.due).ToList())
            {
                invokes.Remove(i);
                if (i.owner) Message(i.owner, i.method);
            }
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done || co.waiting == null || !co.waiting()) continue;
                co.waiting = null;
                Advance(co);
            }
            Updated?.Invoke();
            Each("LateUpdate");
            // OnGUI runs once per frame here, with no event. Unity calls it several times a frame,
            // once for each GUI event.
            Each("OnGUI");
            foreach (var d in destroys.Where(d => Time.timeExact >= d.due).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.obj);
            }
            foreach (AsyncOperation op in loads.ToList()) op.Tick();
            FrameEnded?.Invoke();
        }

        private static void Each(string message)
        {
            foreach (Behaviour b in running.ToList())
                if (b is MonoBehaviour && IsRunning(b) && started.Contains(b)) Message(b, message);
        }

        // ---- scenes ----

        internal static void LoadNowKeeping(int index) => LoadNow(index, false);

        internal static void LoadNow(int index, bool unload = true)
        {
            if (!unload && deferredWake != null) { buildList[index].build?.Invoke(); return; }
            if (unload)
            {
                foreach (GameObject root in Roots().Where(r => !r.keptOnLoad).ToList()) DestroyNow(root);
                activeScene = index;
            }
            deferredWake = new List<Component>();
            try { buildList[index].build?.Invoke(); }
            finally
            {
                List<Component> wake = deferredWake;
                deferredWake = null;
                foreach (Component c in wake) if (c.gameObject.activeInHierarchy) Wake(c);
            }
        }

        internal static void Quit()
        {
            foreach (MonoBehaviour mb in Find(typeof(MonoBehaviour), true).Cast<MonoBehaviour>()) Message(mb, "OnApplicationQuit");
            quit = true;
        }

        internal static void Reset()
        {
            foreach (GameObject g in all.ToList()) g.destroyed = true;
            foreach (Component c in all.SelectMany(g => g.components)) c.destroyed = true;
            all.Clear(); running.Clear(); started.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear();
            buildList.Clear(); loads.Clear();
            activeScene = 0; quit = false; fixedAccumulator = 0; deferredWake = null;
            Time.Reset();
            Resetting?.Invoke();
        }
    }
}
