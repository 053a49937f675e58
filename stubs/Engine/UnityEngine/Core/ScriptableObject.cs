// Stand-in for UnityEngine (core): ScriptableObject, data objects made by CreateInstance (Awake and OnEnable run at creation).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Lifecycle.OnScriptableObjectCreated(so);
            return so;
        }
    }
}
