// Stand-in for the Unity engine's player loop, Time, Resources and SceneManager, with the small API through which
// a host (the tests, the example) does Unity's part: build scenes, register prefabs, run frames, deliver contacts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Drives game code through a simulated player loop: each Host frame first loads a scene
    /// requested through SceneManager.LoadScene, then advances Time, calls Start on enabled
    /// behaviours not yet started, runs as many FixedUpdate steps as the scaled time covers, then
    /// Update, due Invoke calls, coroutine steps and LateUpdate, and last destroys objects whose
    /// delay has passed. Components created inside Host.Build or copied by Clone wait in one shared
    /// deferred list, so their Awake and OnEnable run only when the outermost of those calls ends,
    /// after their fields are set. All of this state is static, so Host.Reset has to clear it
    /// between runs.
    /// </summary>
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
    }

    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            if (Host.resources.TryGetValue(path, out Object found) && type.IsInstanceOfType(found)) return found;
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            // Only a type to which a TextAsset can be assigned falls back to a file on disk, found
            // by name with any extension under a Resources folder beside the program. Each such
            // call reads the file again and returns a new TextAsset.
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
        }
    }

    public static class Host
    {
        internal sealed class Invocation
        {
            public readonly string Method;
            public float Due;
            public readonly float Repeat;
            public Invocation(string method, float due, float repeat) { Method = method; Due = due; Repeat = repeat; }
        }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static List<Component> deferred;
        static string pendingScene;
        static float fixedAccumulator;
        internal static Scene activeScene;

        /// <summary>Seconds of unscaled time that one frame takes.</summary>
        public static float FrameTime = 0.02f;
        /// <summary>Exceptions that game code threw inside a message or coroutine (Unity logs them and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Empties the engine: every object, prefab, scene builder, time, and the stand-ins' static state.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects) Mark(go);
            objects.Clear();
            destroyQueue.Clear();
            resources.Clear();
            sceneBuilders.Clear();
            deferred = null;
            pendingScene = null;
            fixedAccumulator = 0f;
            activeScene = new Scene("");
            SceneManager.Clear();
            Exceptions.Clear();
            Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            PlayerPrefs.Reset();
            Input.Reset();
            Random.Reset();
            Screen.Reset();
            Application.Reset();
            AndroidJavaObject.Reset();
            Physics2D.Reset();
            Physics.Reset();
            AdNetwork.Reset();
            Billing.Reset();
            LeanTween.Reset();
            iTween.Reset();
            PhotonNetwork.Reset();
            DragonBones.UnityFactory.Reset();
            Assets.SimpleAndroidNotifications.NotificationManager.Reset();
            GameOfWhales.Reset();
            Firebase.RemoteConfig.FirebaseRemoteConfig.Reset();
            PlayGames.Reset();
        }

        static void Mark(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
        }

        public static GameObject RegisterPrefab(string path, GameObject prefab)
        {
            prefab.isAsset = true;
            resources[path] = prefab;
            return prefab;
        }
        public static void RegisterScene(string name, Action build) { sceneBuilders[name] = build; }

        /// <summary>Builds objects as a scene does: Awake and OnEnable run once the build is over, fields already set.</summary>
        public static void Build(Action build)
        {
            bool outer = deferred == null;
            if (outer) deferred = new List<Component>();
            try { build(); }
            finally { if (outer) Flush(); }
        }

        /// <summary>What a scene file gives a component: every serialized field still empty gets a blank placeholder
        /// (a GameObject, a component on a new GameObject, a blank asset, or an array of `count` of them).</summary>
        public static T Fill<T>(this T target, int count = 12) where T : Component
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(all))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    object value = f.GetValue(target);
                    if (f.FieldType.IsArray && (value == null || ((Array)value).Length == 0))
                    {
                        Type element = f.FieldType.GetElementType();
                        if (!typeof(Object).IsAssignableFrom(element)) continue;
                        Array array = Array.CreateInstance(element, count);
                        for (int i = 0; i < count; i++) array.SetValue(Blank(element, f.Name + i), i);
                        f.SetValue(target, array);
                    }
                    else if (typeof(Object).IsAssignableFrom(f.FieldType) && (Object)value == null)
                        f.SetValue(target, Blank(f.FieldType, f.Name));
                }
            return target;
        }

        /// <summary>A blank placeholder: a GameObject, a component on its own GameObject, or an asset.</summary>
        public static Object Blank(Type type, string name)
        {
            if (type == typeof(GameObject)) return new GameObject(name);
            if (typeof(Component).IsAssignableFrom(type)) return new GameObject(name).AddComponent(type);
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        public static void RunFrames(int count) { for (int i = 0; i < count; i++) Frame(); }
        public static void RunSeconds(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            RunFrames(Math.Max(1, frames));
        }
        /// <summary>Runs frames until the condition holds, at most maxSeconds; tells whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 60f)
        {
            for (float t = 0f; t < maxSeconds; t += FrameTime)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        /// <summary>Delivers a trigger contact between two colliders, as the physics engine would.</summary>
        public static void Trigger(Collider2D a, Collider2D b)
        {
            // Unlike Unity, this checks neither that one of the colliders is a trigger nor that
            // either has a Rigidbody2D. Any active pair gets OnTriggerEnter2D in both directions,
            // and no stay or exit message is ever sent.
            if (!a.isActiveAndEnabled || !b.isActiveAndEnabled || Physics2D.GetIgnoreCollision(a, b)) return;
            SendContact(a, b);
            SendContact(b, a);
        }
        static void SendContact(Collider2D self, Collider2D other)
        {
            var targets = new List<GameObject> { self.gameObject };
            Rigidbody2D body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (GameObject go in targets)
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                    if (mb.enabled && !mb.destroyed) Call(mb, "OnTriggerEnter2D", new object[] { other });
        }

        internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(go => !go.destroyed).ToList(); }
        static List<MonoBehaviour> Behaviours()
        {
            return objects.Where(go => go.activeInHierarchy)
                .SelectMany(go => go.components.OfType<MonoBehaviour>()).Where(mb => !mb.destroyed).ToList();
        }

        static void Frame()
        {
            if (pendingScene != null) LoadPending();
            Time.frameCount++;
            Time.realtimeSinceStartup += FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;

            foreach (MonoBehaviour mb in Behaviours())
                if (!mb.started && mb.isActiveAndEnabled) StartBehaviour(mb);

            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                float saved = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (MonoBehaviour mb in Behaviours()) if (mb.isActiveAndEnabled) Call(mb, "FixedUpdate", null);
                foreach (GameObject go in objects.Where(o => o.activeInHierarchy).ToList())
                    foreach (Component c in go.components.ToList()) if (!c.destroyed) c.EngineFixedStep(Time.fixedDeltaTime);
                Time.deltaTime = saved;
            }

            foreach (MonoBehaviour mb in Behaviours()) if (mb.isActiveAndEnabled && mb.started) Call(mb, "Update", null);
            foreach (MonoBehaviour mb in Behaviours()) RunInvocations(mb);
            foreach (MonoBehaviour mb in objects.SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList())
                foreach (Coroutine c in mb.coroutines.ToList()) if (!mb.destroyed && mb.gameObject.activeInHierarchy) c.Step();
            foreach (MonoBehaviour mb in Behaviours()) if (mb.isActiveAndEnabled && mb.started) Call(mb, "LateUpdate", null);

            foreach (var entry in destroyQueue.Where(e => e.due <= Time.time).ToList())
            {
                destroyQueue.Remove(entry);
                DestroyNow(entry.obj);
            }
            foreach (GameObject go in LiveObjects()) foreach (Component c in go.components.ToList()) c.EngineFrameEnd();
            Input.EndFrame();
        }

        static void StartBehaviour(MonoBehaviour mb)
        {
            mb.started = true;
            if (Call(mb, "Start", null) is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
        }

        static void RunInvocations(MonoBehaviour mb)
        {
            foreach (Invocation inv in mb.invocations.ToList())
            {
                if (mb.destroyed || inv.Due > Time.time) continue;
                if (inv.Repeat > 0f) inv.Due += inv.Repeat;
                else mb.invocations.Remove(inv);
                Call(mb, inv.Method, null);
            }
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Calls a message by name on a behaviour, public or not, declared on it or on a base class.</summary>
        internal static object Call(MonoBehaviour mb, string name, object[] args)
        {
            Type type = mb.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                methods[(type, name)] = method;
            }
            if (method == null) return null;
            object[] pass = method.GetParameters().Length == 0 ? null : args;
            try { return method.Invoke(mb, pass); }
            catch (TargetInvocationException e) { Report(e.InnerException, mb); return null; }
        }

        internal static void Report(Exception e, Object where)
        {
            Exceptions.Add(e);
            Console.Error.WriteLine("Exception in " + where + ": " + e);
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static void Added(Component c)
        {
            if (deferred != null) { deferred.Add(c); return; }
            Wake(c);
        }

        static void Flush()
        {
            List<Component> list = deferred;
            deferred = null;
            foreach (Component c in list) if (!c.destroyed) Wake(c);
        }

        static void Wake(Component c)
        {
            if (c.awoken || !c.gameObject.activeInHierarchy) return;
            c.awoken = true;
            if (c is MonoBehaviour mb)
            {
                Call(mb, "Awake", null);
                if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable", null);
            }
        }

        internal static void ActiveChanged(GameObject go, bool before)
        {
            bool now = go.activeInHierarchy;
            if (now == before) return;
            var all = new List<Component>();
            Collect(go, all);
            if (deferred != null && now) { deferred.AddRange(all); return; }
            foreach (Component c in all)
            {
                if (c.destroyed) continue;
                if (now)
                {
                    if (!c.awoken) Wake(c);
                    else if (c is MonoBehaviour mb && mb.enabled) Call(mb, "OnEnable", null);
                }
                else if (c is MonoBehaviour mb && c.awoken)
                {
                    if (mb.enabled) Call(mb, "OnDisable", null);
                    mb.StopAllCoroutines();
                }
            }
        }

        static void Collect(GameObject go, List<Component> list)
        {
            if (!go.activeSelf && list.Count > 0) return;
            list.AddRange(go.components);
            foreach (Transform child in go.transform.children.ToList()) if (child.gameObject.activeSelf) Collect(child.gameObject, list);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !b.gameObject.activeInHierarchy) return;
            if (!mb.awoken) return;
            Call(mb, mb.enabled ? "OnEnable" : "OnDisable", null);
        }

        internal static void ScheduleDestroy(Object obj, float t) { destroyQueue.Add((obj, Time.time + t)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (Component c in go.components.ToList()) DestroyComponent(c, active);
                go.transform.parent?.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
            {
                if (active && mb.enabled) Call(mb, "OnDisable", null);
                Call(mb, "OnDestroy", null);
                mb.StopAllCoroutines();
                mb.invocations.Clear();
            }
            c.destroyed = true;
        }

        internal static void LoadScene(string name) { pendingScene = name; }

        static void LoadPending()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject go in objects.Where(o => o.transform.parent == null && !o.keptOnLoad && !o.isAsset).ToList())
                DestroyNow(go);
            Scene previous = activeScene;
            activeScene = new Scene(name);
            SceneManager.RaiseChanged(previous, activeScene);
            if (sceneBuilders.TryGetValue(name, out Action build)) Build(build);
        }

        // Instantiate: a deep copy of a GameObject and its children; the components' serialized fields copied,
        // references inside the copied hierarchy pointed at the copies.
        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldPositionStays = true)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return original;
            var map = new Dictionary<Object, Object>();
            bool outer = deferred == null;
            if (outer) deferred = new List<Component>();
            GameObject copy;
            try
            {
                copy = CopyObject(source, map);
                copy.name = source.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from && !(from is Transform))
                    {
                        CopyFields(from, pair.Value, map);
                        if (from is Behaviour b) ((Behaviour)pair.Value).enabledField = b.enabledField;
                    }
                if (parent != null) copy.transform.SetParent(parent, worldPositionStays && position == null);
                if (position != null) copy.transform.position = position.Value;
                if (rotation != null) copy.transform.rotation = rotation.Value;
            }
            finally { if (outer) Flush(); }
            return original is Component c ? map[c] : copy;
        }

        static GameObject CopyObject(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag };
            copy.activeSelfField = source.activeSelfField;
            if (source.transform is RectTransform) copy.UseRectTransform();
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(clone);
                deferred.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyObject(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) continue;
                bool engine = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && !engine) continue;
                    bool serialized = engine || (f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField));
                    if (serialized) f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        static bool IsEngineType(Type t)
        {
            string ns = t.Namespace ?? "";
            return ns.StartsWith("UnityEngine");
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _: return value;
                case Delegate _: return value;
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return copy;
                case System.Collections.IList list when value.GetType().IsGenericType:
                    var newList = (System.Collections.IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(CopyValue(item, map));
                    return newList;
            }
            Type type = value.GetType();
            if (type.IsValueType || !(type.IsSerializable || IsEngineType(type))) return value;
            object fresh = Activator.CreateInstance(type, true);
            CopyFields(value, fresh, map);
            return fresh;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() { return Host.activeScene; }
        public static void LoadScene(string sceneName) { Host.LoadScene(sceneName); }

        internal static void RaiseChanged(Scene previous, Scene next) { activeSceneChanged?.Invoke(previous, next); }
        internal static void Clear() { activeSceneChanged = null; }
    }
}
