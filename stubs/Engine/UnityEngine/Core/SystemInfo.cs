// Stand-in for UnityEngine (core): SystemInfo, describing this machine.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static string deviceModel => RuntimeInformation.OSArchitecture.ToString();
        public static string deviceName => Environment.MachineName;
        public static string deviceUniqueIdentifier => Environment.MachineName;
        public static int processorCount => Environment.ProcessorCount;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
    }
}
