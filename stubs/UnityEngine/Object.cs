// Stands in for Unity's object model: Object, GameObject, components, Transform and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName = "";

        public string name
        {
            get { return this is Component c ? c.gameObject.objectName : objectName; }
            set { if (this is Component c) c.gameObject.objectName = value; else objectName = value; }
        }

        // A destroyed object compares equal to null, as in Unity.
        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static implicit operator bool(Object o) { return Alive(o); }
        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a) || !Alive(b)) return !Alive(a) && !Alive(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !Alive(this); }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// Returns the bare name, whereas Unity's Object.ToString appends the type in parentheses,
        /// as in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name; }

        public static Object Instantiate(Object original)
        {
            // Casting to GameObject makes this stub throw InvalidCastException when given a
            // component, whereas Unity clones that component's whole GameObject and returns the
            // matching component of the copy.
            Transform t = ((GameObject)original).transform;
            return Instantiate(original, t.position, t.rotation);
        }

        /// <summary>
        /// Clones the whole hierarchy, pointing references into the original at their copies; the
        /// clone enters the scene and wakes at once.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // The same cast means a component passed here throws instead of being cloned along
            // with its GameObject as Unity would do.
            GameObject source = (GameObject)original;
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, null, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component) CopyFields((Component)pair.Key, (Component)pair.Value, map);
            }
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Host.Enter(clone);
            return clone;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, false);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.activeField = source.activeField;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            if (parent != null)
            {
                copy.transform.parentField = parent;
                parent.children.Add(copy.transform);
            }
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                var made = (Component)Activator.CreateInstance(c.GetType(), true);
                made.go = copy;
                copy.components.Add(made);
                map[c] = made;
            }
            foreach (Transform child in source.transform.children.ToArray())
            {
                CloneTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        // Scripts keep their public fields, as Unity serialises them; engine parts keep all their state.
        static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != typeof(Component); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    // Scripts keep only their public fields here, while Unity also copies private
                    // fields marked SerializeField.
                    if (!engineType && !f.IsPublic) continue;
                    f.SetValue(target, Remap(f.GetValue(source), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object copy) ? copy : o;
            if (value is Array array)
            {
                var clone = (Array)array.Clone();
                for (int i = 0; i < clone.Length; i++) clone.SetValue(Remap(clone.GetValue(i), map), i);
                return clone;
            }
            if (value is IList list && value.GetType().IsGenericType) return Activator.CreateInstance(value.GetType(), list);
            // Dictionaries are copied with their entries. Unity does not serialise dictionaries,
            // so a cloned script there keeps whatever its own field initialiser sets.
            if (value is IDictionary dict) return Activator.CreateInstance(value.GetType(), dict);
            return value;
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (Alive(obj)) Host.destroys.Add(new KeyValuePair<Object, double>(obj, Host.gameTime + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Alive(obj)) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components) c.destroyed = true;
                go.destroyed = true;
                Transform parent = go.transform.parentField;
                if (parent != null) parent.children.Remove(go.transform);
                Host.scene.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform) return;
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeField = true;
        [NonSerialized] internal bool inScene;
        [NonSerialized] Transform transformField;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool enterScene)
        {
            this.name = name;
            transformField = new Transform();
            transformField.go = this;
            components.Add(transformField);
            if (enterScene) Host.Enter(this);
        }

        public Transform transform { get { return transformField; } }
        public bool activeSelf { get { return activeField; } }
        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transformField.parentField;
                return activeField && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            activeField = value;
            if (value && inScene && activeInHierarchy) Host.Wake(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.go = this;
            components.Add(c);
            if (inScene && activeInHierarchy && c is MonoBehaviour mb) Host.Awake(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components)
            {
                if (c is T t) found.Add(t);
            }
            foreach (Transform child in go.transform.children) Collect(child.gameObject, includeInactive, found);
        }

        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in Host.scene)
            {
                // An undefined tag just matches nothing and gives null here, unlike Unity, which
                // throws a UnityException for a tag not defined in the project.
                if (go.tag == tag && go.activeInHierarchy) return go;
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // Likewise an undefined tag gives an empty array here, where Unity throws.
            return Host.scene.FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed) received |= Host.Call(mb, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                throw new MissingMethodException("SendMessage " + methodName + " has no receiver on " + name);
            }
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        bool enabledField = true;

        public bool enabled { get { return enabledField; } set { enabledField = value; } }
        public bool isActiveAndEnabled { get { return enabledField && !destroyed && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Host.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            Host.StopCoroutines(this);
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double resumeAt;
        internal int resumeFrame;
    }

    public class AsyncOperation : YieldInstruction { }

    /// <summary>
    /// Position and rotation in a parent's frame (no scale).
    /// </summary>
    public class Transform : Component
    {
        [NonSerialized] internal Transform parentField;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        Vector3 local;
        Quaternion localRot = Quaternion.identity;

        public Vector3 localPosition { get { return local; } set { local = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }

        public Vector3 position
        {
            get { return parentField == null ? local : parentField.TransformPoint(local); }
            set { local = parentField == null ? value : parentField.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentField == null ? localRot : parentField.rotation * localRot; }
            set { localRot = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }

        /// <summary>
        /// Setting the parent keeps the world pose.
        /// </summary>
        public Transform parent
        {
            get { return parentField; }
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                if (parentField != null) parentField.children.Remove(this);
                parentField = value;
                if (value != null) value.children.Add(this);
                position = p;
                rotation = r;
            }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public void Rotate(Vector3 eulers)
        {
            localRot = localRot * Quaternion.Euler(eulers);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle));
        }

        public void Translate(Vector3 translation)
        {
            position = position + rotation * translation;
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(direction, Vector3.up);
        }

        internal Vector3 TransformPoint(Vector3 point)
        {
            return position + rotation * point;
        }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            return Quaternion.Inverse(rotation) * (point - position);
        }
    }
}
