// Stand-in for SRDebugger and SRF: a service registry whose options registry holds the option containers added to it, and the option attributes the project's SROptions derives from; no debug panel is shown.
using System;
using System.Collections.Generic;

namespace SRF.Service
{
    public static class SRServiceManager
    {
        static readonly Dictionary<Type, object> s_Services = new Dictionary<Type, object>();

        public static T GetService<T>() where T : class
        {
            if (!s_Services.TryGetValue(typeof(T), out var service))
            {
                // Creates any requested class on first use, through a non-public parameterless
                // constructor if need be; SRF builds only classes marked as services.
                service = Activator.CreateInstance(typeof(T), true);
                s_Services[typeof(T)] = service;
            }
            return (T)service;
        }
    }
}

namespace SRDebugger.Internal
{
    public class InternalOptionsRegistry
    {
        readonly List<object> m_Containers = new List<object>();

        public void AddOptionContainer(object obj)
        {
            if (obj != null && !m_Containers.Contains(obj))
                m_Containers.Add(obj);
        }
    }
}

namespace SRDebugger
{
    [AttributeUsage(AttributeTargets.Property)]
    public class IncrementAttribute : Attribute
    {
        internal readonly double Increment;

        public IncrementAttribute(double increment)
        {
            Increment = increment;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class NumberRangeAttribute : Attribute
    {
        internal readonly double Min;
        internal readonly double Max;

        public NumberRangeAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public class SortAttribute : Attribute
    {
        internal readonly int SortPriority;

        public SortAttribute(int priority)
        {
            SortPriority = priority;
        }
    }
}
