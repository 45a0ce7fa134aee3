// Stand-in for the Unity engine's player loop (UnityEngine): the objects of the loaded scenes, the
// frame (Start, Update, coroutines and invokes, LateUpdate, contacts, end-of-frame coroutines,
// destroys, scene loads), messages found by name, Instantiate's copies, and scene loading.
// Host is the side that Unity's player takes: it registers scenes, runs frames, feeds input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's part (what the Unity player does): scenes, frames and input.</summary>
    public static class Host
    {
        public static void RegisterScene(string name, Action build) { Engine.scenes[name] = build; }

        /// <summary>A fresh engine: no objects, time 0, no input, built-in layers, PlayerPrefs read again.</summary>
        public static void Reset() { Engine.Reset(); }

        /// <summary>Loads the scene at once, as the player starts with it.</summary>
        public static void LoadScene(string name) { Engine.Load(name, false); }

        public static void Frame() { Engine.Frame(); }

        public static void Run(float seconds)
        {
            for (int n = (int)Math.Round(seconds / Time.deltaTime); n > 0; n--) Engine.Frame();
        }

        /// <summary>The object and its children become an asset: never run, never found, kept across loads.</summary>
        public static GameObject MakePrefab(GameObject go) { return Engine.MakePrefab(go); }

        public static void SetTouches(params Touch[] touches) { Input.current = touches.ToArray(); }

        public static void SetKeys(params KeyCode[] held) { Input.held = new HashSet<KeyCode>(held); }

        public static void AddLayer(int index, string name) { LayerMask.names[index] = name; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal Engine.Routine routine;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    internal static class Engine
    {
        /// <summary>
        /// Every frame lasts exactly 0.02 seconds here, so time is the frame count times 0.02; in
        /// Unity the frame time varies with the real frame rate.
        /// </summary>
        internal const float deltaTime = 0.02f;
        internal static double time, levelLoadTime;
        internal static int frame;
        internal static string levelName = "";
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        const int EndOfFramePhase = 6;
        static int phase;
        static int building;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<GameObject> everything = new List<GameObject>();
        static readonly List<GameObject> pendingAwake = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        static readonly List<PendingLoad> loads = new List<PendingLoad>();
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal enum Wait { NextFrame, Seconds, EndOfFrame, Child }

        internal sealed class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public string methodName;
            public Wait wait;
            public double due;
            public int frameTarget;
            public Coroutine child;
            public bool done;
        }

        sealed class Invocation
        {
            public MonoBehaviour owner;
            public string methodName;
            public double due;
        }

        sealed class PendingLoad
        {
            public string name;
            public bool additive;
            public int framesLeft;
            public AsyncOperation op;
        }

        // ---- objects ----

        internal static void Register(GameObject go)
        {
            everything.Add(go);
            objects.Add(go);
        }

        internal static void ComponentAdded(Component c)
        {
            GameObject go = c.gameObject;
            if (go.isPrefab) return;
            if (building > 0)
            {
                if (!pendingAwake.Contains(go)) pendingAwake.Add(go);
            }
            else if (go.activeInHierarchy)
            {
                Wake(c);
            }
        }

        /// <summary>Awake the first time, then OnEnable when enabled; built-in components start.</summary>
        static void Wake(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null)
            {
                c.Activated();
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                Message(mb, "Awake");
            }
            if (mb.enabled && mb.IsAlive) Message(mb, "OnEnable");
        }

        static void Activate(GameObject go)
        {
            if (!go.IsAlive || go.isPrefab || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
                if (c.IsAlive) Wake(c);
            foreach (Transform child in go.transform.children.ToArray()) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            if (!go.activeFlag) return;
            foreach (Component c in go.components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || !mb.IsAlive || !mb.awoken) continue;
                if (mb.enabled) Message(mb, "OnDisable");
                StopCoroutines(mb, r => true);
            }
            foreach (Transform child in go.transform.children.ToArray()) Deactivate(child.gameObject);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (go.isPrefab || !go.IsAlive || wasActive == go.activeInHierarchy) return;
            if (!wasActive)
            {
                if (building > 0) pendingAwake.Add(go);
                else Activate(go);
                return;
            }
            go.activeFlag = true;
            Deactivate(go);
            go.activeFlag = false;
        }

        internal static void EnabledChanged(Behaviour b)
        {
            var mb = b as MonoBehaviour;
            if (mb == null || !mb.awoken || !mb.IsAlive || !mb.gameObject.activeInHierarchy) return;
            Message(mb, b.enabled ? "OnEnable" : "OnDisable");
        }

        internal static GameObject MakePrefab(GameObject go)
        {
            go.isPrefab = true;
            objects.Remove(go);
            pendingAwake.Remove(go);
            foreach (Transform child in go.transform.children) MakePrefab(child.gameObject);
            return go;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            // The root of any target is kept here, whereas Unity applies DontDestroyOnLoad only to
            // root objects and logs a warning for a target that has a parent.
            go.transform.root.gameObject.keepOnLoad = true;
        }

        internal static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null)) return;
            destroys.Add(new KeyValuePair<Object, double>(obj, time + t));
        }

        static void DestroyNow(Object obj)
        {
            if (!obj.IsAlive) return;
            var go = obj as GameObject;
            if (go != null)
            {
                // Destroying an asset object does nothing here, silently, whereas Unity refuses it
                // with an error.
                if (go.isPrefab) return;
                if (go.activeInHierarchy) Deactivate(go);
                MarkDestroyed(go);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                return;
            }
            var c = (Component)obj;
            // Destroying a Transform is skipped silently here, whereas Unity logs an error for it.
            if (c is Transform || c.gameObject.isPrefab) return;
            var mb = c as MonoBehaviour;
            if (mb != null && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy) Message(mb, "OnDisable");
            c.destroyed = true;
            c.gameObject.components.Remove(c);
            Forget(c);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (Component c in go.components) Forget(c);
            foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        static void Forget(Component c)
        {
            routines.ForEach(r => { if (r.owner == (object)c) r.done = true; });
            invokes.RemoveAll(i => i.owner == (object)c);
        }

        /// <summary>Live components (or GameObjects) of the type on active scene objects.</summary>
        internal static Array FindAll(Type type)
        {
            var found = new List<object>();
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.IsAlive || !go.activeInHierarchy) continue;
                if (type == typeof(GameObject)) found.Add(go);
                else found.AddRange(go.components.Where(c => c.IsAlive && type.IsInstanceOfType(c)));
            }
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return result;
        }

        internal static IEnumerable<Collider> LiveColliders()
        {
            foreach (GameObject go in objects.ToArray())
                foreach (Component c in go.components.ToArray())
                    if (c is Collider col && col.Live) yield return col;
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component && !(pair.Key is Transform) || pair.Key is RectTransform)
                    CopyFields(pair.Key, pair.Value, map);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Activate(copy);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            Transform t = source.transform is RectTransform ? new RectTransform() : new Transform();
            var go = new GameObject(source.name, t) { tag = source.tag, layer = source.layer, activeFlag = source.activeFlag };
            t.localPos = source.transform.localPos;
            t.localRot = source.transform.localRot;
            t.localScl = source.transform.localScl;
            if (parent != null)
            {
                t.parentTransform = parent;
                parent.children.Add(t);
            }
            map[source] = go;
            map[source.transform] = t;
            Register(go);
            foreach (Component c in source.components)
            {
                if (c is Transform || !c.IsAlive) continue;
                var n = (Component)Activator.CreateInstance(c.GetType());
                go.Attach(n);
                map[c] = n;
            }
            foreach (Transform child in source.transform.children) CloneTree(child.gameObject, t, map);
            return go;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute))
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
                f.SetValue(target, CloneValue(f.GetValue(source), map));
        }

        /// <summary>Copies a field's value as Unity serializes it; references into the copied hierarchy point at the copies.</summary>
        static object CloneValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            var o = v as Object;
            if (o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || t.IsValueType || v is string) return v;
            var array = v as Array;
            if (array != null)
            {
                Array n = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) n.SetValue(CloneValue(array.GetValue(i), map), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) n.Add(CloneValue(item, map));
                return n;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false))
            {
                object n = Activator.CreateInstance(t, true);
                CopyFields(v, n, map);
                return n;
            }
            // Other reference values, such as dictionaries or classes without [Serializable], end
            // up shared by the copy and the original here; Unity does not serialize them, so its
            // copy keeps the value the new component starts with.
            return v;
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name)
        {
            MethodInfo m;
            if (methods.TryGetValue((type, name), out m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            methods[(type, name)] = m;
            return m;
        }

        static void Message(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m != null && m.GetParameters().Length == 0) Call(mb, m, null);
        }

        internal static object Call(MonoBehaviour mb, MethodInfo m, object value)
        {
            try
            {
                ParameterInfo[] ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                {
                    Type pt = ps[0].ParameterType;
                    args = new[] { value == null || pt.IsInstanceOfType(value) ? value : Convert.ChangeType(value, pt) };
                }
                return m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>Calls the method on every script of the active object that has it.</summary>
        internal static bool Send(GameObject go, string name, object value)
        {
            if (!go.IsAlive || !go.activeInHierarchy) return false;
            bool found = false;
            foreach (Component c in go.components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || !mb.IsAlive) continue;
                MethodInfo m = FindMethod(mb.GetType(), name);
                if (m == null) continue;
                found = true;
                Call(mb, m, value);
            }
            return found;
        }

        // ---- coroutines and invokes ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var r = new Routine { owner = owner, routine = routine, methodName = methodName };
            var handle = new Coroutine { routine = r };
            routines.Add(r);
            Step(r);
            return handle;
        }

        static void Step(Routine r)
        {
            try
            {
                if (!r.routine.MoveNext()) { r.done = true; return; }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                r.done = true;
                return;
            }
            if (r.done) return;
            object y = r.routine.Current;
            r.frameTarget = frame + 1;
            if (y is WaitForSeconds w)
            {
                r.wait = Wait.Seconds;
                r.due = time + w.seconds;
            }
            else if (y is WaitForEndOfFrame)
            {
                r.wait = Wait.EndOfFrame;
                r.frameTarget = phase > 0 && phase < EndOfFramePhase ? frame : frame + 1;
            }
            else if (y is Coroutine c)
            {
                r.wait = Wait.Child;
                r.child = c;
            }
            else r.wait = Wait.NextFrame;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Routine, bool> which)
        {
            foreach (Routine r in routines)
                if (r.owner == (object)owner && which(r)) r.done = true;
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Routine r in routines.ToArray())
            {
                if (r.done || frame < r.frameTarget) continue;
                bool ready;
                switch (r.wait)
                {
                    case Wait.EndOfFrame: ready = endOfFrame; break;
                    case Wait.Seconds: ready = !endOfFrame && time >= r.due - 1e-6; break;
                    case Wait.Child: ready = !endOfFrame && r.child.routine.done; break;
                    default: ready = !endOfFrame; break;
                }
                if (ready) Step(r);
            }
            routines.RemoveAll(r => r.done);
        }

        internal static void Invoke(MonoBehaviour owner, string methodName, float delay)
        {
            invokes.Add(new Invocation { owner = owner, methodName = methodName, due = time + delay });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string methodName)
        {
            invokes.RemoveAll(i => i.owner == (object)owner && i.methodName == methodName);
        }

        static void RunInvokes()
        {
            List<Invocation> due = invokes.Where(i => time >= i.due - 1e-6).OrderBy(i => i.due).ToList();
            invokes.RemoveAll(due.Contains);
            foreach (Invocation i in due)
            {
                if (!i.owner.IsAlive) continue;
                MethodInfo m = FindMethod(i.owner.GetType(), i.methodName);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.methodName + " couldn't be called.");
                else Call(i.owner, m, null);
            }
        }

        // ---- the frame ----

        static IEnumerable<MonoBehaviour> Scripts()
        {
            foreach (GameObject go in objects.ToArray())
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb) yield return mb;
        }

        static bool Runs(MonoBehaviour mb)
        {
            return mb.IsAlive && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        internal static void Frame()
        {
            frame++;
            time = frame * (double)deltaTime;
            Input.BeginFrame();
            phase = 1;
            foreach (MonoBehaviour mb in Scripts().ToList())
                if (Runs(mb) && !mb.started)
                {
                    mb.started = true;
                    Message(mb, "Start");
                }
            phase = 2;
            // No FixedUpdate is ever sent in this loop, unlike Unity, which calls it on its own
            // fixed time step.
            foreach (MonoBehaviour mb in Scripts().ToList())
                if (Runs(mb) && mb.started) Message(mb, "Update");
            phase = 3;
            RunRoutines(false);
            RunInvokes();
            foreach (GameObject go in objects.ToArray())
                foreach (Component c in go.components.ToArray())
                    if (c.IsAlive) c.Tick(deltaTime);
            phase = 4;
            foreach (MonoBehaviour mb in Scripts().ToList())
                if (Runs(mb) && mb.started) Message(mb, "LateUpdate");
            phase = 5;
            // Trigger and particle messages come here, after LateUpdate, whereas Unity sends them
            // from its physics step, which runs before Update.
            Contacts();
            phase = EndOfFramePhase;
            RunRoutines(true);
            phase = 7;
            foreach (var d in destroys.Where(d => d.Value <= time + 1e-6).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.Key);
            }
            RunLoads();
            Input.EndFrame();
            phase = 0;
        }

        /// <summary>Trigger enters between colliders of different objects, and particle hits.</summary>
        static void Contacts()
        {
            List<Collider> cols = LiveColliders().ToList();
            var now = new HashSet<(Collider, Collider)>();
            var enters = new List<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    // Only trigger enters are found here, tested on axis-aligned bounds and with
                    // no Rigidbody needed; Unity tests the real shapes, needs a Rigidbody on one
                    // of the pair, and also sends OnTriggerStay and OnTriggerExit.
                    if (!a.isTrigger && !b.isTrigger || a.transform.root == b.transform.root) continue;
                    if (!a.bounds.Intersects(b.bounds)) continue;
                    now.Add((a, b));
                    if (!contacts.Contains((a, b))) enters.Add((a, b));
                }
            contacts = now;
            foreach (var (a, b) in enters)
            {
                if (a.Live && b.Live) Send(a.gameObject, "OnTriggerEnter", b);
                if (a.Live && b.Live) Send(b.gameObject, "OnTriggerEnter", a);
            }
            foreach (ParticleSystem ps in FindAll(typeof(ParticleSystem)))
            {
                var own = ps.GetComponent<Collider>();
                // A particle hit here is any overlap between a collider on the particle system's
                // own object and another object's collider, sent again on every frame the overlap
                // lasts; Unity sends OnParticleCollision from the particle system's collision
                // module when particles hit.
                if (own == null || !own.Live || !ps.IsAlive()) continue;
                foreach (Collider c in cols)
                    if (c.Live && c.transform.root != ps.transform.root && own.bounds.Intersects(c.bounds))
                        Send(ps.gameObject, "OnParticleCollision", c.gameObject);
            }
        }

        // ---- scenes ----

        internal static AsyncOperation RequestLoad(string name, bool additive, int frames)
        {
            var op = new AsyncOperation();
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                op.isDone = true;
                return op;
            }
            loads.Add(new PendingLoad { name = name, additive = additive, framesLeft = frames, op = op });
            return op;
        }

        static void RunLoads()
        {
            foreach (PendingLoad load in loads.ToArray())
            {
                if (load.framesLeft-- > 0)
                {
                    // Progress rises by 0.3 a frame up to 0.9 and becomes 1 only once the scene is
                    // built, rather than following real loading work as in Unity.
                    load.op.progress = Math.Min(0.9f, load.op.progress + 0.3f);
                    continue;
                }
                loads.Remove(load);
                Load(load.name, load.additive);
                load.op.progress = 1f;
                load.op.isDone = true;
            }
        }

        internal static void Load(string name, bool additive)
        {
            if (!scenes.ContainsKey(name))
            {
                RequestLoad(name, additive, 0);
                return;
            }
            if (!additive)
            {
                foreach (GameObject go in objects.ToArray())
                    if (go.IsAlive && go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
                levelName = name;
                levelLoadTime = time;
            }
            building++;
            try
            {
                scenes[name]();
            }
            finally
            {
                building--;
            }
            List<GameObject> woken = pendingAwake.ToList();
            pendingAwake.Clear();
            foreach (GameObject go in woken)
            {
                if (!go.IsAlive || go.isPrefab || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                    if (c.IsAlive && !(c is MonoBehaviour mb && mb.awoken)) Wake(c);
            }
        }

        internal static void Reset()
        {
            foreach (GameObject go in everything)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            everything.Clear();
            objects.Clear();
            pendingAwake.Clear();
            routines.Clear();
            invokes.Clear();
            destroys.Clear();
            loads.Clear();
            contacts.Clear();
            time = levelLoadTime = 0;
            frame = 0;
            phase = 0;
            levelName = "";
            LayerMask.ResetNames();
            Input.current = new Touch[0];
            Input.held = new HashSet<KeyCode>();
            Input.EndFrame();
            PlayerPrefs.Reload();
        }
    }
}
