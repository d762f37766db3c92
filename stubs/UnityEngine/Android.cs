// Stand-in for the Unity engine (UnityEngine): the Java bridge. A Java class is the stand-in type
// of the same short name (com.unity3d.player.UnityPlayer is UnityPlayer), and Call reaches the
// wrapped object's method of that name.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        protected object m_Object;

        internal AndroidJavaObject(object target)
        {
            m_Object = target;
        }

        public void Call(string methodName, params object[] args)
        {
            Call<object>(methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return (T)m_Object.GetType().GetMethod(methodName).Invoke(m_Object, args);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base(Type.GetType(className.Substring(className.LastIndexOf('.') + 1), true))
        {
        }

        public T GetStatic<T>(string fieldName)
        {
            return (T)(object)new AndroidJavaObject(((Type)m_Object).GetField(fieldName).GetValue(null));
        }
    }

    /// <summary>
    /// A Java interface's implementation: the device calls its methods by name.
    /// </summary>
    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface)
        {
        }
    }
}
