// Stand-in for UnityEngine (core): ScriptableObject, data objects made by CreateInstance (Awake and OnEnable run at creation).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public ScriptableObject() { }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Lifecycle.OnScriptableObjectCreated(so);
            return so;
        }

        public static ScriptableObject CreateInstance(string className)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = null;
                try { t = asm.GetType(className); } catch { }
                if (t == null)
                    try
                    {
                        foreach (var x in asm.GetTypes())
                            if (x.Name == className && typeof(ScriptableObject).IsAssignableFrom(x)) { t = x; break; }
                    }
                    catch { }
                if (t != null && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
            }
            return null;
        }
    }
}
