// Stand-in for the game engine (UnityEngine): objects, components, behaviours and the transform
// hierarchy. The life cycle (messages, coroutines, destruction, scenes) is run by Player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true)]
    public abstract class PropertyAttribute : Attribute
    {
    }

    public class Object
    {
        private string _name;

        internal bool IsDestroyed { get; set; }

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            var aNull = IsNull(a);
            var bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            var o = other as Object;
            return (other == null || o != null) && this == o;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.IsDestroyed;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var copy = Instantiate(original);
            var transform = copy is GameObject ? ((GameObject)copy).transform : ((Component)copy).transform;
            transform.position = position;
            transform.rotation = rotation;
            return copy;
        }

        public static Object Instantiate(Object original)
        {
            var material = original as Material;
            if (material != null)
            {
                return new Material(material);
            }
            var component = original as Component;
            // Any original that is not a Material or a Component is cast to GameObject. Other
            // object types therefore throw InvalidCastException here, while Unity can copy any
            // Object.
            var gameObject = component != null ? component.gameObject : (GameObject)original;
            var map = Cloning.CloneHierarchy(gameObject);
            return map[original];
        }

        public static void Destroy(Object obj)
        {
            Player.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Player.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var component = target as Component;
            var gameObject = component != null ? component.gameObject : (GameObject)target;
            gameObject.transform.root.gameObject.KeptOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Player.ActiveObjects().SelectMany(go => go.Components).OfType<T>().ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        private bool _activeSelf = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Components.Add(new Transform { GameObjectInternal = this });
            Player.AddRoot(this);
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        internal bool KeptOnLoad { get; set; }

        public Transform transform
        {
            get { return (Transform)Components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is accepted here, while Unity rejects layers outside 0..31. Physics.Raycast
        /// shifts 1 by this value to test the mask, so an out-of-range layer gives a wrapped bit.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// The tag starts as null in this stub, unlike Unity, where a new object is tagged
        /// "Untagged". Any string can be set here, whereas Unity throws for a tag that is not
        /// defined.
        /// </summary>
        public string tag { get; set; }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                var parent = transform.parent;
                return _activeSelf && !IsDestroyed && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            var wasActive = activeInHierarchy;
            _activeSelf = value;
            if (wasActive != activeInHierarchy)
            {
                Player.ActivationChanged(this, value);
            }
        }

        public T GetComponent<T>()
        {
            return Components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return Components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return transform.SelfAndDescendants()
                .Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.Components.OfType<T>())
                .ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform))
            {
                return transform;
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.GameObjectInternal = this;
            if (component is RectTransform)
            {
                var old = transform;
                var rect = (RectTransform)component;
                rect.CopyFrom(old);
                Components[0] = rect;
                old.IsDestroyed = true;
                return rect;
            }
            Components.Add(component);
            Player.ComponentAdded(component);
            return component;
        }

        /// <summary>Calls the named method on every behaviour of the object, as an animation event does.</summary>
        public void SendMessage(string methodName)
        {
            foreach (var behaviour in Components.OfType<MonoBehaviour>().ToArray())
            {
                Player.Send(behaviour, methodName);
            }
        }

        /// <summary>The active object of that name, or the one at that path from a root.</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var first = name.Substring(0, name.IndexOf('/'));
                return Player.Roots.Where(go => go.name == first && go.activeInHierarchy)
                    .Select(go => go.transform.Find(name.Substring(first.Length + 1)))
                    .Where(t => t != null && t.gameObject.activeInHierarchy)
                    .Select(t => t.gameObject).FirstOrDefault();
            }
            return Player.ActiveObjects().FirstOrDefault(go => go.name == name);
        }
    }

    public class Component : Object
    {
        internal GameObject GameObjectInternal { get; set; }

        public GameObject gameObject
        {
            get { return GameObjectInternal; }
        }

        public Transform transform
        {
            get { return GameObjectInternal.transform; }
        }

        public override string name
        {
            get { return GameObjectInternal.name; }
            set { GameObjectInternal.name = value; }
        }

        public string tag
        {
            get { return GameObjectInternal.tag; }
            set { GameObjectInternal.tag = value; }
        }

        public T GetComponent<T>()
        {
            return GameObjectInternal.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return GameObjectInternal.GetComponent(type);
        }

        public T GetComponentInChildren<T>()
        {
            return GameObjectInternal.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return GameObjectInternal.GetComponentsInChildren<T>(includeInactive);
        }

        public void SendMessage(string methodName)
        {
            GameObjectInternal.SendMessage(methodName);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                Player.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken { get; set; }
        internal bool Enabled { get; set; }
        internal bool Started { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Player.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            Player.StopCoroutines(this);
        }
    }

    public class YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
        }

        internal MonoBehaviour Owner { get; private set; }
        internal IEnumerator Routine { get; private set; }
        internal bool Done { get; set; }
        internal object Waiting { get; set; }
        internal float ResumeAt { get; set; }
        internal int LastFrame { get; set; }
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> _children = new List<Transform>();
        private Transform _parent;

        [SerializeField]
        private Vector3 _localPosition;

        [SerializeField]
        private Quaternion _localRotation = Quaternion.identity;

        [SerializeField]
        private Vector3 _localScale = Vector3.one;

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value); }
        }

        public Transform root
        {
            get { return _parent == null ? this : _parent.root; }
        }

        public int childCount
        {
            get { return _children.Count; }
        }

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return _localRotation; }
            set { _localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            var inParent = _localPosition + _localRotation * Vector3.Scale(_localScale, point);
            return _parent == null ? inParent : _parent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var inParent = _parent == null ? point : _parent.InverseTransformPoint(point);
            var local = Quaternion.Inverse(_localRotation) * (inParent - _localPosition);
            return new Vector3(local.x / _localScale.x, local.y / _localScale.y, local.z / _localScale.z);
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var worldPosition = position;
            var worldRotation = rotation;
            var worldScale = lossyScale;
            if (_parent != null)
            {
                _parent._children.Remove(this);
            }
            else
            {
                Player.Roots.Remove(gameObject);
            }
            _parent = newParent;
            if (newParent != null)
            {
                newParent._children.Add(this);
            }
            else
            {
                Player.AddRoot(gameObject);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                var parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
                _localScale = new Vector3(worldScale.x / parentScale.x, worldScale.y / parentScale.y, worldScale.z / parentScale.z);
            }
        }

        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list here, where Unity
        /// throws UnityException.
        /// </summary>
        public Transform GetChild(int index)
        {
            return _children[index];
        }

        /// <summary>The child at a path of names such as "Badge/HorizontalLayout/PieceNumber", or null.</summary>
        public Transform Find(string path)
        {
            var current = this;
            foreach (var part in path.Split('/'))
            {
                current = current._children.FirstOrDefault(c => c.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        public Transform FindChild(string path)
        {
            return Find(path);
        }

        /// <summary>
        /// The enumerator walks a copy of the children taken at the start. Reparenting or
        /// destroying children during a foreach doesn't skip or repeat any here, unlike Unity's
        /// enumerator, which reads the live children by index.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _children.ToList().GetEnumerator();
        }

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in _children.ToList())
            {
                foreach (var t in child.SelfAndDescendants())
                {
                    yield return t;
                }
            }
        }

        internal void CopyFrom(Transform other)
        {
            _localPosition = other._localPosition;
            _localRotation = other._localRotation;
            _localScale = other._localScale;
            _parent = other._parent;
            if (_parent != null)
            {
                _parent._children[_parent._children.IndexOf(other)] = this;
            }
            foreach (var child in other._children)
            {
                child._parent = this;
                _children.Add(child);
            }
            other._children.Clear();
        }
    }

    /// <summary>
    /// A UI transform: a rectangle of sizeDelta plus its share of the parent's rectangle between
    /// the anchors, placed at anchoredPosition from the anchors' reference point.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);

        public Rect rect
        {
            get
            {
                var parentSize = ParentRect.size;
                var size = new Vector2(parentSize.x * (anchorMax.x - anchorMin.x), parentSize.y * (anchorMax.y - anchorMin.y)) + sizeDelta;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorReference; }
            set
            {
                var reference = AnchorReference;
                localPosition = new Vector3(reference.x + value.x, reference.y + value.y, localPosition.z);
            }
        }

        private Rect ParentRect
        {
            get
            {
                var parentRect = parent as RectTransform;
                return parentRect != null ? parentRect.rect : new Rect(0, 0, Screen.width, Screen.height);
            }
        }

        private Vector2 AnchorReference
        {
            get
            {
                if (!(parent is RectTransform))
                {
                    return Vector2.zero;
                }
                var parentRect = ParentRect;
                var anchor = anchorMin + Vector2.Scale(anchorMax - anchorMin, pivot);
                return parentRect.position + Vector2.Scale(parentRect.size, anchor);
            }
        }

        /// <summary>Bottom-left, top-left, top-right, bottom-right, in world space.</summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }
}
