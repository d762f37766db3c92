// Stand-in for the Unity engine (UnityEngine): objects, components and messages as the launcher's
// scripts use them. A plain model without rendering; rotation is not modelled.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private string m_Name;
        internal bool m_Destroyed;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_Destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
            {
                return IsNull(a) && IsNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object o)
        {
            return base.Equals(o);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// A GameObject is copied with its components' fields and its children; anything else
        /// field by field.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            GameObject go = original as GameObject;
            if (go != null)
            {
                return go.Clone(null);
            }
            // A Component given here is copied alone and still points at the same GameObject,
            // which does not list the copy; Unity instead clones the component's whole GameObject
            // and returns the matching component of the clone.
            return (Object)original.MemberwiseClone();
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    public sealed class GameObject : Object
    {
        internal List<Component> m_Components = new List<Component>();
        private bool m_Active = true;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            EngineHost.s_Objects.Add(this);
        }

        public Transform transform
        {
            get { return (Transform)m_Components[0]; }
        }

        public bool activeSelf
        {
            get { return m_Active; }
        }

        public bool activeInHierarchy
        {
            get { return m_Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // No OnEnable or OnDisable is sent on a change of state, unlike Unity, which sends
            // them when a GameObject is activated or deactivated.
            m_Active = value;
            // Awake reaches the components that were added while the object was inactive.
            foreach (Component c in GetComponentsInChildren(typeof(MonoBehaviour), false))
            {
                c.Wake();
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null)
            {
                throw new ArgumentNullException("componentType");
            }
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.m_Type0) == null)
                {
                    AddComponent(required.m_Type0);
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (activeInHierarchy)
            {
                c.Wake();
            }
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>(false);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> found = new List<Component>();
            Collect(type, includeInactive, found);
            return found.ToArray();
        }

        private void Collect(Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c))
                {
                    found.Add(c);
                }
            }
            foreach (Transform child in transform.m_Children)
            {
                child.gameObject.Collect(type, includeInactive, found);
            }
        }

        /// <summary>
        /// Calls the method of that name on each script of this object, with the value where it
        /// takes one parameter.
        /// </summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (c is MonoBehaviour && EngineHost.Send(c, methodName, value))
                {
                    received = true;
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject copy = new GameObject(name + (parent == null ? "(Clone)" : ""));
            copy.m_Active = m_Active;
            copy.transform.parent = parent;
            copy.transform.CopyPlacement(transform);
            for (int i = 1; i < m_Components.Count; i++)
            {
                Component c = (Component)Instantiate(m_Components[i]);
                c.m_GameObject = copy;
                c.m_Awoken = c.m_Started = false;
                copy.m_Components.Add(c);
            }
            foreach (Transform child in transform.m_Children.ToArray())
            {
                child.gameObject.Clone(copy.transform);
            }
            if (parent == null)
            {
                copy.SetActive(m_Active);
            }
            return copy;
        }

        internal void DestroyNow()
        {
            foreach (Component c in m_Components)
            {
                if (c.m_Awoken)
                {
                    EngineHost.Send(c, "OnDestroy", null);
                }
                c.m_Destroyed = true;
            }
            m_Destroyed = true;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;
        internal bool m_Started;

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return m_GameObject.transform; }
        }

        public override string name
        {
            get { return m_GameObject.name; }
            set { m_GameObject.name = value; }
        }

        internal void Wake()
        {
            if (!m_Awoken && this is MonoBehaviour)
            {
                m_Awoken = true;
                EngineHost.Send(this, "Awake", null);
            }
        }

        public Component GetComponent(Type type)
        {
            return m_GameObject.GetComponent(type);
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            return m_GameObject.GetComponentsInChildren(type, includeInactive);
        }

        public T GetComponentInChildren<T>()
        {
            return m_GameObject.GetComponentInChildren<T>();
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            m_GameObject.SendMessage(methodName, value, options);
        }
    }

    public class Transform : Component
    {
        private Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();
        private Vector3 m_LocalPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return m_Parent; }
            // Reparenting keeps the local position, so the world position moves with the new
            // parent; Unity's parent setter keeps the world position instead.
            set
            {
                if (m_Parent != null)
                {
                    m_Parent.m_Children.Remove(this);
                }
                m_Parent = value;
                if (value != null)
                {
                    value.m_Children.Add(this);
                }
            }
        }

        /// <summary>
        /// Finds a child by a path of names such as "a/b", active or not.
        /// </summary>
        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string part in path.Split('/'))
            {
                found = found.m_Children.Find(c => c.name == part);
                if (found == null)
                {
                    return null;
                }
            }
            return found;
        }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = m_LocalPosition + Vector3.Scale(localScale, point);
            return m_Parent == null ? local : m_Parent.TransformPoint(local);
        }

        private Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = (m_Parent == null ? point : m_Parent.InverseTransformPoint(point)) - m_LocalPosition;
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }

        internal void CopyPlacement(Transform source)
        {
            m_LocalPosition = source.m_LocalPosition;
            localScale = source.localScale;
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here, so switching it sends nothing; in Unity enabled is a property whose
        /// change calls OnEnable or OnDisable.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            // The routine starts even when this object is inactive; Unity refuses to start a
            // coroutine on an inactive GameObject and logs an error.
            return EngineHost.StartCoroutine(this, routine);
        }
    }
}
