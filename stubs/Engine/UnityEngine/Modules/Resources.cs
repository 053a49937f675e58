// Stand-in for UnityEngine (Resources): FindObjectsOfTypeAll over every live object, in scene or not, active or not.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var result = new List<T>();
            foreach (var o in ObjectRegistry.Snapshot())
                if (o is T t && o.IsAlive) result.Add(t);
            return result.ToArray();
        }
    }
}
