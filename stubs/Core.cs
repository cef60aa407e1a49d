/*
 * Stand-in for the Unity engine's scene core, not the real engine: objects, GameObjects and their
 * components, transforms, MonoBehaviour messages and coroutines, run frame by frame by Host.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int nextId;
        private readonly int id = ++nextId;
        internal bool destroyed;

        public virtual string name { get; set; }

        public int GetInstanceID()
        {
            return id;
        }

        public override bool Equals(object other)
        {
            return (other == null || other is Object) && this == (Object)other;
        }

        public override int GetHashCode()
        {
            return id;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        /// <summary>
        /// Copies the original's GameObject with its children and components; references into the
        /// copied tree point at their copies.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent = null, bool worldPositionStays = true) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            copy.active = source.activeSelf;
            // worldPositionStays defaults to true, so Instantiate(original, parent) keeps the
            // original's world position; Unity's two-argument overload instead places the copy
            // relative to the parent.
            copy.transform.SetParent(parent, worldPositionStays);
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.active = false;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var component in source.components.Where(c => !(c is Transform)))
            {
                map[component] = copy.AddComponent(component.GetType());
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.active = child.gameObject.activeSelf;
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        private static void CopyFields(object source, object copy, Dictionary<Object, Object> map)
        {
            foreach (var field in SerializedFields(source.GetType()))
            {
                field.SetValue(copy, CopyValue(field.GetValue(source), map));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out var copy) ? copy : obj;
            }
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            if (value != null && value.GetType().IsClass && value.GetType().IsSerializable && !(value is string) && !(value is Delegate))
            {
                var copy = Activator.CreateInstance(value.GetType(), true);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }

        /// <summary>
        /// The fields that Unity serializes: public and not [NonSerialized], or [SerializeField].
        /// </summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (; type != null; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsInitOnly && ((field.IsPublic && !field.IsNotSerialized) || field.IsDefined(typeof(SerializeField), false)))
                    {
                        yield return field;
                    }
                }
            }
        }

        /// <summary>
        /// Makes an object as a scene load does: serialized strings, arrays, lists and serializable
        /// classes are not null, references to Unity objects stay null.
        /// </summary>
        internal static object Create(Type type)
        {
            var obj = Activator.CreateInstance(type, true);
            foreach (var field in SerializedFields(type))
            {
                var fieldType = field.FieldType;
                if (field.GetValue(obj) != null || typeof(Object).IsAssignableFrom(fieldType))
                {
                    continue;
                }
                if (fieldType == typeof(string))
                {
                    field.SetValue(obj, "");
                }
                else if (fieldType.IsArray)
                {
                    field.SetValue(obj, Array.CreateInstance(fieldType.GetElementType(), 0));
                }
                else if (fieldType.IsClass && fieldType.IsSerializable && !fieldType.IsAbstract && !typeof(Delegate).IsAssignableFrom(fieldType) && fieldType.GetConstructor(Type.EmptyTypes) != null)
                {
                    field.SetValue(obj, Activator.CreateInstance(fieldType));
                }
            }
            return obj;
        }

        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                Host.destroyQueue.Add(obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj != null)
            {
                obj.Kill();
            }
        }

        internal virtual void Kill()
        {
            destroyed = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;

        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object")
        {
        }

        /// <summary>
        /// A RectTransform among the types takes the Transform's place.
        /// </summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Host.objects.Add(this);
            transform = (Transform)AddComponent(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            foreach (var type in components.Where(t => t != typeof(RectTransform)))
            {
                AddComponent(type);
            }
        }

        public bool activeSelf
        {
            get
            {
                return active;
            }
        }

        public bool activeInHierarchy
        {
            get
            {
                return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            active = value;
            Refresh();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Create(type);
            component.owner = this;
            components.Add(component);
            component.Refresh();
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        internal IEnumerable<GameObject> Tree(bool includeInactive)
        {
            yield return this;
            foreach (var child in transform.children.Where(c => includeInactive || c.gameObject.activeSelf).ToList())
            {
                foreach (var obj in child.gameObject.Tree(includeInactive))
                {
                    yield return obj;
                }
            }
        }

        /// <summary>
        /// Brings every behaviour below this object in line with its active state.
        /// </summary>
        internal void Refresh()
        {
            foreach (var obj in Tree(true).ToList())
            {
                foreach (var component in obj.components.ToList())
                {
                    component.Refresh();
                }
            }
        }

        internal override void Kill()
        {
            if (destroyed)
            {
                return;
            }
            destroyed = true;
            foreach (var component in components.ToList())
            {
                component.Kill();
            }
            foreach (var child in transform.children.ToList())
            {
                child.gameObject.Kill();
            }
            transform.parent?.children.Remove(transform);
            Host.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject
        {
            get
            {
                return owner;
            }
        }

        public Transform transform
        {
            get
            {
                return owner.transform;
            }
        }

        public override string name
        {
            get
            {
                return owner.name;
            }
            set
            {
                owner.name = value;
            }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            // The object itself is searched even when it is inactive; Unity skips an inactive
            // object's own components unless includeInactive is true.
            return owner.Tree(includeInactive).SelectMany(o => o.components.OfType<T>()).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                T found = t.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        internal virtual void Refresh()
        {
        }

        internal override void Kill()
        {
            if (destroyed)
            {
                return;
            }
            destroyed = true;
            // A Transform is removed here like any other component; Unity refuses to destroy a
            // Transform and logs an error.
            owner.components.Remove(this);
        }
    }

    /// <summary>
    /// position and rotation add the parent's to the local ones; scale is not kept.
    /// </summary>
    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get
            {
                return parentTransform;
            }
            set
            {
                SetParent(value, true);
            }
        }

        public Vector3 position
        {
            get
            {
                // The parent's rotation does not turn localPosition here, unlike Unity, where the
                // local position is rotated and scaled by each parent.
                return parent == null ? localPosition : parent.position + localPosition;
            }
            set
            {
                localPosition = parent == null ? value : value - parent.position;
            }
        }

        public Quaternion rotation
        {
            get
            {
                return parent == null ? localRotation : parent.rotation * localRotation;
            }
            set
            {
                localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
            }
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 oldPosition = position;
            Quaternion oldRotation = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = oldPosition;
                rotation = oldRotation;
            }
            gameObject.Refresh();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            get
            {
                // anchoredPosition is simply the local x and y here; in Unity it is measured from
                // the anchor reference point.
                return localPosition;
            }
            set
            {
                localPosition = new Vector3(value.x, value.y, localPosition.z);
            }
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        public bool enabled
        {
            get
            {
                return m_Enabled;
            }
            set
            {
                m_Enabled = value;
                Refresh();
            }
        }
    }

    /// <summary>
    /// Messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy, ...) are found by name at any
    /// visibility, in the class or its bases; an exception in one is logged, as Unity does.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        private bool awoken;
        internal bool running;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // A coroutine starts here even on an inactive object; Unity refuses to start it and
            // logs an error.
            var coroutine = new Coroutine { routine = routine, owner = this };
            Host.coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Host.coroutines.ForEach(c => c.done |= c.routine == routine);
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            coroutine.done = true;
        }

        internal override void Refresh()
        {
            bool active = !destroyed && gameObject.activeInHierarchy;
            if (active && !awoken)
            {
                awoken = true;
                Send("Awake");
                active = !destroyed && gameObject.activeInHierarchy;
            }
            if (!active)
            {
                Host.coroutines.ForEach(c => c.done |= c.owner == this);
            }
            if (running != (active && enabled))
            {
                running = !running;
                Send(running ? "OnEnable" : "OnDisable");
            }
        }

        internal override void Kill()
        {
            if (!destroyed)
            {
                base.Kill();
                Refresh();
                if (awoken)
                {
                    Send("OnDestroy");
                }
            }
        }

        internal void Send(string message, params object[] args)
        {
            var types = args.Select(a => a.GetType()).ToArray();
            for (var type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, types, null);
                if (method != null)
                {
                    try
                    {
                        method.Invoke(this, args);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException);
                    }
                    return;
                }
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        private object wait;
        private int frame;
        private float resumeTime;

        internal void Advance()
        {
            try
            {
                done |= !routine.MoveNext();
            }
            catch (Exception e)
            {
                done = true;
                Debug.LogException(e);
            }
            wait = done ? null : routine.Current;
            frame = Host.frame;
            resumeTime = Time.time + ((wait as WaitForSeconds)?.seconds ?? 0);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (wait is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            // Any other yielded value, a Coroutine included, waits one frame only; Unity waits for
            // a yielded Coroutine to finish.
            return !endOfFrame && Host.frame > frame && Time.time >= resumeTime;
        }
    }

    /// <summary>
    /// The host's part, which no Unity API offers: runs frames and sends application events.
    /// </summary>
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static int frame;

        /// <summary>
        /// One frame: Time advances, then Start, Update, coroutines, end of frame and pending
        /// destroys.
        /// </summary>
        public static void Step(float deltaTime)
        {
            frame++;
            Time.Advance(deltaTime);
            var behaviours = Behaviours();
            foreach (var behaviour in behaviours.Where(b => b.running && !b.started))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            // No LateUpdate or FixedUpdate is sent, unlike Unity's frame.
            foreach (var behaviour in behaviours.Where(b => b.running && b.started))
            {
                behaviour.Send("Update");
            }
            RunCoroutines(false);
            RunCoroutines(true);
            var destroyed = destroyQueue.ToList();
            destroyQueue.Clear();
            destroyed.ForEach(Object.DestroyImmediate);
        }

        public static void SendApplicationPause(bool paused)
        {
            Behaviours().ForEach(b => b.Send("OnApplicationPause", paused));
        }

        public static void Quit()
        {
            Behaviours().ForEach(b => b.Send("OnApplicationQuit"));
        }

        /// <summary>
        /// Sets a serialized field by name, as the editor's inspector does.
        /// </summary>
        public static void SetField(object target, string field, object value)
        {
            Object.SerializedFields(target.GetType()).First(f => f.Name == field).SetValue(target, value);
        }

        /// <summary>
        /// Destroys everything and sets time back to 0, for tests.
        /// </summary>
        public static void Reset()
        {
            objects.Where(o => o.transform.parent == null).ToList().ForEach(Object.DestroyImmediate);
            objects.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            frame = 0;
            Time.Reset();
            Monetization.Monetization.isInitialized = false;
            Advertisements.Advertisement.isInitialized = false;
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var coroutine in coroutines.ToList())
            {
                if (!coroutine.done && coroutine.Ready(endOfFrame))
                {
                    coroutine.Advance();
                }
            }
            coroutines.RemoveAll(c => c.done);
        }
    }
}
