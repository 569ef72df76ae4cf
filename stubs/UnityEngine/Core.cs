// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, coroutines): a plain stand-in, not Unity. The frame loop and the host's API are in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return id; }

        public static void Destroy(Object obj, float t = 0f) { if (!IsNull(obj)) Host.ScheduleDestroy(obj, t); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Called on a child, this marks the child's root as kept, while Unity only logs a
            // warning and keeps nothing for an object that is not a root.
            if (go != null) go.transform.root.gameObject.keptOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Host.Clone(original, null, null, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Host.Clone(original, parent, null, null, worldPositionStays);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Host.Clone(original, null, position, rotation);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Host.Clone(original, parent, position, rotation);
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in Host.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                found.AddRange(go.components.Where(type.IsInstanceOfType));
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool keptOnLoad;
        internal bool isAsset;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Host.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get { return activeSelfField; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                Transform parent = transform.parent;
                if (parent == null) return activeSelfField && !isAsset;
                return activeSelfField && parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfField) return;
            bool before = activeInHierarchy;
            activeSelfField = value;
            Host.ActiveChanged(this, before);
        }

        internal void Attach(Component c)
        {
            c.gameObjectField = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(required.type) == null) AddComponent(required.type);
            if (type == typeof(Transform)) return transform;
            if (type == typeof(RectTransform))
            {
                if (!(transform is RectTransform)) UseRectTransform();
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Host.Added(c);
            return c;
        }

        // A UI object's Transform is a RectTransform: it takes the plain Transform's place.
        internal void UseRectTransform()
        {
            Transform old = transform;
            var rect = new RectTransform { localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
            rect.gameObjectField = this;
            components[components.IndexOf(old)] = rect;
            rect.parentField = old.parentField;
            if (old.parentField != null) old.parentField.children[old.parentField.children.IndexOf(old)] = rect;
            foreach (Transform child in old.children) child.parentField = rect;
            rect.children.AddRange(old.children);
            old.destroyed = true;
            transform = rect;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy && !go.isAssetRoot()) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children.ToArray()) Collect(child.gameObject, includeInactive, list);
        }
        bool isAssetRoot() { return transform.root.gameObject.isAsset && activeSelfField; }
        public T GetComponentInParent<T>() { return GetComponentsInParent<T>().FirstOrDefault(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        public static GameObject Find(string name)
        {
            // The whole string is compared with the object's name only, so "Parent/Child" finds
            // nothing unless an object has exactly that name, while Unity's GameObject.Find also
            // resolves such a path.
            return Host.LiveObjects().FirstOrDefault(go => go.activeInHierarchy && go.name == name);
        }
        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Host.LiveObjects().Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectField;
        internal bool awoken;

        public GameObject gameObject { get { return gameObjectField; } }
        public Transform transform { get { return gameObjectField?.transform; } }
        public override string name { get { return gameObjectField.name; } set { gameObjectField.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }

        internal virtual void EngineFixedStep(float dt) { }
        internal virtual void EngineFrameEnd() { }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;
        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (value == enabledField) return;
                enabledField = value;
                Host.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled { get { return enabledField && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<Host.Invocation> invocations = new List<Host.Invocation>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }
        public void StopCoroutine(Coroutine routine)
        {
            routine.finished = true;
            coroutines.Remove(routine);
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines) c.finished = true;
            coroutines.Clear();
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            invocations.Add(new Host.Invocation(methodName, Time.time + time, repeatRate));
        }
        public void CancelInvoke() { invocations.Clear(); }
        public void CancelInvoke(string methodName) { invocations.RemoveAll(i => i.Method == methodName); }
        public bool IsInvoking(string methodName) { return invocations.Any(i => i.Method == methodName); }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        internal Transform parentField;
        public Vector3 localPosition = Vector3.zero;
        Quaternion localRotationField = Quaternion.identity;
        public Quaternion localRotation { get { return localRotationField; } set { localRotationField = value.normalized; } }
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parentField; } }
        public Transform root { get { return parentField == null ? this : parentField.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == this) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool before = gameObject.activeInHierarchy;
            parentField?.children.Remove(this);
            parentField = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                // World scale is restored axis by axis, as if the new parent's lossy scale were
                // aligned with the child. Under a rotated parent with non-uniform scale, Unity's
                // matrix-based result differs. A zero parent axis leaves that axis at the world
                // scale, because Div returns a when b is 0.
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (before != gameObject.activeInHierarchy) Host.ActiveChanged(gameObject, before);
        }
        static float Div(float a, float b) { return b == 0f ? a : a / b; }
        public void DetachChildren() { foreach (Transform c in children.ToArray()) c.SetParent(null, true); }
        public void SetSiblingIndex(int index)
        {
            // A root object keeps its place here, while Unity's SetSiblingIndex also reorders the
            // root objects of a scene.
            if (parentField == null) return;
            parentField.children.Remove(this);
            parentField.children.Insert(Math.Max(0, Math.Min(index, parentField.children.Count)), this);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public Vector3 position
        {
            get { return parentField == null ? localPosition : parentField.TransformPoint(localPosition); }
            set { localPosition = parentField == null ? value : parentField.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentField == null ? localRotation : parentField.rotation * localRotation; }
            set { localRotation = (parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value).normalized; }
        }
        public Vector3 lossyScale
        {
            get { return parentField == null ? localScale : Vector3.Scale(parentField.lossyScale, localScale); }
        }
        public Vector3 right { get { return rotation * Vector3.right; } }

        /// <summary>
        /// The point is scaled by the lossy scale and then rotated, instead of going through the
        /// full matrix chain Unity uses. This matches Unity except where a rotated ancestor has
        /// non-uniform scale and so skews its children.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// This is a plain field, unlinked to localPosition or position, so moving one leaves the
        /// other where it was. In Unity, setting anchoredPosition moves the RectTransform's
        /// localPosition too, and a RectTransform also has anchors, pivot and sizeDelta.
        /// </summary>
        public Vector2 anchoredPosition;
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    // A running coroutine: a stack of nested IEnumerators and what the top one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        Func<bool> waiting;
        internal bool finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            if (routine != null) stack.Push(routine);
        }

        internal void Step()
        {
            while (!finished && stack.Count > 0)
            {
                if (waiting != null && !waiting()) return;
                waiting = null;
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Host.Report(e, owner); Finish(); return; }
                if (!more) { stack.Pop(); continue; }
                object current = top.Current;
                int frame = Time.frameCount;
                switch (current)
                {
                    case WaitForSeconds w:
                        float until = Time.time + w.seconds;
                        waiting = () => Time.time >= until;
                        return;
                    case Coroutine c:
                        waiting = () => c.finished;
                        return;
                    case IEnumerator nested:
                        stack.Push(nested);
                        break;
                    default:
                        // Every other yielded value, null or not, resumes on the next frame, while
                        // Unity times WaitForFixedUpdate to the physics step and WaitForEndOfFrame
                        // to the end of the frame.
                        waiting = () => Time.frameCount > frame;
                        return;
                }
            }
            Finish();
        }

        void Finish()
        {
            finished = true;
            owner.coroutines.Remove(this);
        }
    }
}

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }
}
