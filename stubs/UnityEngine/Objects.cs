// Stand-in for the Unity engine: objects, game objects, components, transforms and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None                  = 0,
        HideInHierarchy       = 1,
        HideInInspector       = 2,
        DontSaveInEditor      = 4,
        NotEditable           = 8,
        DontSaveInBuild       = 16,
        DontUnloadUnusedAsset = 32,
        DontSave              = 52,
        HideAndDontSave       = 61,
    }

    public class Object
    {
        string objectName = "";
        /// <summary>Set once the object is gone; from then on it compares equal to null.</summary>
        internal bool destroyed;
        internal bool destroyPending;

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => objectName;
        internal virtual void SetName(string value) { objectName = value; }

        public HideFlags hideFlags { get; set; }

        internal static bool IsAlive(Object o) => (object)o != null && !o.destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xAlive = IsAlive(x), yAlive = IsAlive(y);
            if (!xAlive || !yAlive)
                return xAlive == yAlive;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => IsAlive(exists);

        /// <summary>Takes effect at the end of the current frame, as in Unity.</summary>
        public static void Destroy(Object obj)
        {
            if (!IsAlive(obj) || obj.destroyPending)
                return;
            obj.destroyPending = true;
            Engine.pendingDestroys.Add(obj);
        }

        internal virtual void DestroyNow()
        {
            destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component).gameObject;
            go.transform.root.gameObject.keptAcrossScenes = true;
        }

        /// <summary>The first component of type T on an active object of the scene.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            // Only components are searched, so asking for GameObject gives null in this stub,
            // unlike Unity, which returns a game object that is active in the scene.
            foreach (Component c in Engine.components.ToArray())
            {
                if (c is T found && !c.destroyed && c.gameObject.InScene && c.gameObject.activeInHierarchy)
                    return found;
            }
            return null;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            return Instantiate(original, source.transform.position, source.transform.rotation);
        }

        /// <summary>
        /// Deep-clones the object's hierarchy with its components. Serialized fields are copied as a
        /// scene would hold them, and those pointing into the cloned hierarchy point at the clones.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();

            Engine.BeginDefer();
            GameObject clone = Cloning.CloneHierarchy(source, null, map);
            clone.name = source.name + "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Cloning.CopyFields(map);
            Engine.EndDefer();

            return (T)map[original];
        }

        public override string ToString() => name + " (" + GetType().FullName + ")";
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfState = true;
        internal bool keptAcrossScenes;
        internal bool isPrefab;

        /// <summary>
        /// Any string is accepted here, unlike Unity, which throws when the tag is not defined in
        /// the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            SetName(name);
            var t = new Transform();
            t.owner = this;
            components.Add(t);
            Engine.components.Add(t);
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public GameObject gameObject => this;

        public bool activeSelf => activeSelfState;

        public bool activeInHierarchy
        {
            get
            {
                Transform p = transform.parentTransform;
                return activeSelfState && (p == null || p.gameObject.activeInHierarchy);
            }
        }

        /// <summary>Part of the running scene: not destroyed and not inside a prefab.</summary>
        internal bool InScene => !destroyed && !transform.root.gameObject.isPrefab;

        public void SetActive(bool value)
        {
            if (activeSelfState == value)
                return;
            activeSelfState = value;
            Engine.RefreshHierarchy(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && GetComponent(t) == null)
                        AddComponent(t);
                }
            }

            if (componentType == typeof(RectTransform))
                return UseRectTransform();

            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            Engine.Wake(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
            Engine.components.Add(c);
        }

        /// <summary>Puts a RectTransform in place of the Transform, keeping its values, parent and children.</summary>
        internal RectTransform UseRectTransform()
        {
            Transform old = transform;
            if (old is RectTransform already)
                return already;

            var rt = new RectTransform { owner = this };
            rt.CopyLocal(old);
            rt.parentTransform = old.parentTransform;
            if (old.parentTransform != null)
                old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = rt;
            rt.children.AddRange(old.children);
            foreach (Transform child in rt.children)
                child.parentTransform = rt;

            components[0] = rt;
            Engine.components[Engine.components.IndexOf(old)] = rt;
            old.destroyed = true;
            return rt;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found && !c.destroyed)
                    return found;
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                    return c;
            }
            return null;
        }

        /// <summary>Depth first, this object included, skipping inactive objects.</summary>
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
                return default;

            T found = GetComponent<T>();
            if (found != null)
                return found;

            foreach (Transform child in transform.children.ToArray())
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                    return found;
            }
            return default;
        }

        /// <summary>The first active object of the scene with this tag, or null.</summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws.
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.tag == tag && go.InScene && go.activeInHierarchy)
                    return go;
            }
            return null;
        }

        /// <summary>
        /// Calls the named method on every MonoBehaviour of this object: with value when it takes one
        /// parameter, without when it takes none.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !c.destroyed)
                    Engine.CallByName(mb, methodName, value);
            }
        }

        internal override void DestroyNow()
        {
            if (destroyed)
                return;

            foreach (Transform child in transform.children.ToArray())
                child.gameObject.DestroyNow();

            for (int i = components.Count - 1; i >= 1; i--)
                components[i].DestroyNow();

            Transform t = transform;
            t.parentTransform?.children.Remove(t);
            t.parentTransform = null;
            t.destroyed = true;
            Engine.components.Remove(t);
            Engine.objects.Remove(this);
            destroyed = true;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        /// <summary>Awake has been called.</summary>
        internal bool awoken;
        /// <summary>Live and enabled: OnEnable has been called and OnDisable not since.</summary>
        internal bool enabledState;
        internal bool started;

        public GameObject gameObject => owner;

        public Transform transform => owner.transform;

        public T GetComponent<T>() => owner.GetComponent<T>();

        public Component GetComponent(Type type) => owner.GetComponent(type);

        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();

        internal override string GetName() => owner.name;
        internal override void SetName(string value) { owner.name = value; }

        /// <summary>Called each frame by the loop on every live, enabled component, after Update.</summary>
        internal virtual void EngineEnabled() { }

        internal virtual void EngineFrame()
        {
        }

        internal override void DestroyNow()
        {
            if (destroyed)
                return;

            if (enabledState)
            {
                enabledState = false;
                Engine.Send(this, Message.OnDisable);
            }
            if (awoken)
                Engine.Send(this, Message.OnDestroy);

            if (this is MonoBehaviour mb)
                Engine.StopAll(mb);

            owner.components.Remove(this);
            Engine.components.Remove(this);
            destroyed = true;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl    = Vector3.one;

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get => localPos;
            set => localPos = value;
        }

        public Quaternion localRotation
        {
            get => localRot;
            set => localRot = value;
        }

        public Vector3 localScale
        {
            get => localScl;
            set => localScl = value;
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPos : parentTransform.TransformPoint(localPos);
            set => localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRot : parentTransform.rotation * localRot;
            set => localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        /// <summary>
        /// Scales are multiplied component by component and rotations are ignored, so under a
        /// rotated parent with non-uniform scale this can differ from Unity, which derives the
        /// value from the world matrix.
        /// </summary>
        public Vector3 lossyScale => parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl);

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPos + localRot * Vector3.Scale(localScl, point);
            return parentTransform == null ? p : parentTransform.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
            p = Quaternion.Inverse(localRot) * (p - localPos);
            return new Vector3(p.x / localScl.x, p.y / localScl.y, p.z / localScl.z);
        }

        /// <summary>Setting it keeps the world position, rotation and scale, as in Unity.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 worldPos     = position;
                Quaternion worldRot  = rotation;
                Vector3 worldScale   = lossyScale;

                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);

                position = worldPos;
                rotation = worldRot;
                Vector3 ps = value == null ? Vector3.one : value.lossyScale;
                localScl = new Vector3(worldScale.x / ps.x, worldScale.y / ps.y, worldScale.z / ps.z);

                Engine.RefreshHierarchy(gameObject);
            }
        }

        public Transform root => parentTransform == null ? this : parentTransform.root;

        public int childCount => children.Count;


        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        /// <summary>Moves along the transform's own axes.</summary>
        public void Translate(Vector3 translation)
        {
            position += rotation * translation;
        }

        internal virtual void CopyLocal(Transform other)
        {
            localPos = other.localPos;
            localRot = other.localRot;
            localScl = other.localScl;
        }
    }

    public class RectTransform : Transform
    {
        internal RectTransform()
        {
        }

        /// <summary>The position relative to the anchors; here the anchors sit at the parent's pivot.</summary>
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 sizeDelta { get; set; }

        internal override void CopyLocal(Transform other)
        {
            base.CopyLocal(other);
            if (other is RectTransform rt)
                sizeDelta = rt.sizeDelta;
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value)
                    return;
                enabledFlag = value;
                Engine.Refresh(this);
            }
        }

    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine to its first yield now; the loop resumes it as Unity does.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { routine = routine, owner = this };
            if (!gameObject.activeInHierarchy)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                co.done = true;
                return co;
            }
            Engine.coroutines.Add(co);
            Engine.Advance(co);
            return co;
        }

        /// <summary>Calls the named method after time seconds of game time.</summary>
        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(new Engine.PendingInvoke { owner = this, method = methodName, at = Time.timeAsDouble + time });
        }
    }

    /// <summary>The clone of a hierarchy for Instantiate, copying fields as Unity's serializer does.</summary>
    static class Cloning
    {
        internal static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name) { tag = source.tag, activeSelfState = source.activeSelfState };
            if (source.transform is RectTransform)
                clone.UseRectTransform();
            clone.transform.CopyLocal(source.transform);
            clone.transform.parentTransform = parent;
            parent?.children.Add(clone.transform);

            map[source]           = clone;
            map[source.transform] = clone.transform;

            foreach (Component c in source.components.ToArray())
            {
                if (c is Transform || c.destroyed)
                    continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.Attach(copy);
                map[c] = copy;
            }

            foreach (Transform child in source.transform.children.ToArray())
                CloneHierarchy(child.gameObject, clone.transform, map);

            return clone;
        }

        internal static void CopyFields(Dictionary<Object, Object> map)
        {
            foreach (var pair in map)
            {
                if (!(pair.Key is Component from) || from is Transform)
                    continue;
                var to = (Component)pair.Value;
                if (from is Behaviour b)
                    ((Behaviour)to).enabledFlag = b.enabledFlag;
                CopyObjectFields(from, to, map, 0);
                Engine.Wake(to);
            }
        }

        static void CopyObjectFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(from);
                    if (engineType)
                    {
                        // Engine components are held natively: every field is kept, references remapped.
                        f.SetValue(to, value is Object o && map.TryGetValue(o, out Object mapped) ? mapped : value);
                    }
                    else if (IsSerialized(f) && TryClone(value, map, depth, out object copy))
                    {
                        f.SetValue(to, copy);
                    }
                }
            }
        }

#pragma warning disable SYSLIB0050 // Unity's serializer, which this mirrors, honours [NonSerialized] and [Serializable].
        static bool IsSerialized(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        /// <summary>False for what Unity does not serialize (dictionaries, delegates, ...): the clone keeps its own value.</summary>
        static bool TryClone(object value, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = value;
            // A null field stays null in this stub, while Unity's serializer writes a null string
            // as an empty one and a null field of a serializable class as a new instance, so
            // Unity's clone holds an empty string or a fresh object there.
            if (value == null || value is string)
                return true;
            if (value is Object o)
            {
                copy = map.TryGetValue(o, out Object mapped) ? mapped : o;
                return true;
            }

            Type type = value.GetType();
            // Every struct is copied here, including ones not marked Serializable, unlike Unity,
            // which leaves such a field at the clone's own value because it does not serialize it.
            if (type.IsValueType)
                return true;
            if (depth >= 10 || value is Delegate)
                return false;

            // Elements that are themselves arrays or lists are cloned here as well, unlike Unity,
            // which does not serialize nested arrays or lists, so such a field keeps the clone's
            // own value in Unity.
            if (value is Array array && array.Rank == 1)
            {
                var result = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    result.SetValue(TryClone(array.GetValue(i), map, depth + 1, out object e) ? e : array.GetValue(i), i);
                copy = result;
                return true;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                    list.Add(TryClone(item, map, depth + 1, out object e) ? e : item);
                copy = list;
                return true;
            }

            if (type.IsSerializable && (type.Namespace == null || !type.Namespace.StartsWith("System")))
            {
                // The instance is built from the value's runtime type, so a derived object in a
                // field declared as its base class stays derived, unlike Unity's serializer, which
                // without SerializeReference writes it as the declared type and drops the derived
                // fields.
                object instance = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (IsSerialized(f) && TryClone(f.GetValue(value), map, depth + 1, out object fieldCopy))
                            f.SetValue(instance, fieldCopy);
                    }
                }
                copy = instance;
                return true;
            }

            return false;
        }
#pragma warning restore SYSLIB0050
    }
}
