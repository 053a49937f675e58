// Stand-in for UnityEngine's asset bundle cache (Caching, Cache, Hash128): downloaded bundles kept on disk per name and version, as <cache folder>/<bundle name>/<hash>/__data; the default cache is the folder UnityCache of persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public struct Hash128 : IEquatable<Hash128>
    {
        private ulong u64_0;
        private ulong u64_1;

        public bool isValid
        {
            get { return u64_0 != 0 || u64_1 != 0; }
        }

        /// <summary>Reads up to 32 hex digits; an empty string (or one with no hex digits) gives the invalid all-zero hash.</summary>
        public static Hash128 Parse(string hashString)
        {
            var bytes = new byte[16];
            if (hashString != null)
            {
                for (int i = 0; i < hashString.Length && i < 32; i++)
                {
                    int digit = Uri.IsHexDigit(hashString[i]) ? Uri.FromHex(hashString[i]) : -1;
                    if (digit < 0)
                    {
                        break;
                    }
                    bytes[i / 2] |= (byte)(i % 2 == 0 ? digit << 4 : digit);
                }
            }
            var hash = new Hash128();
            hash.u64_0 = BitConverter.ToUInt64(bytes, 0);
            hash.u64_1 = BitConverter.ToUInt64(bytes, 8);
            return hash;
        }

        public override string ToString()
        {
            var bytes = new byte[16];
            BitConverter.GetBytes(u64_0).CopyTo(bytes, 0);
            BitConverter.GetBytes(u64_1).CopyTo(bytes, 8);
            return Convert.ToHexString(bytes).ToLowerInvariant();
        }

        public bool Equals(Hash128 other)
        {
            return u64_0 == other.u64_0 && u64_1 == other.u64_1;
        }

        public override bool Equals(object obj)
        {
            return obj is Hash128 other && Equals(other);
        }

        public override int GetHashCode()
        {
            return u64_0.GetHashCode() ^ (u64_1.GetHashCode() * 397);
        }

        public static bool operator ==(Hash128 a, Hash128 b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Hash128 a, Hash128 b)
        {
            return !a.Equals(b);
        }
    }

    /// <summary>A cache folder known to Caching; the default value (handle 0) is not valid.</summary>
    public struct Cache
    {
        internal int handle;

        internal Cache(int handle)
        {
            this.handle = handle;
        }

        public bool valid
        {
            get { return Caching.PathOf(this) != null; }
        }

        public bool ready
        {
            get { return valid; }
        }

        public string path
        {
            get { return Caching.PathOf(this); }
        }

        public long spaceOccupied
        {
            get
            {
                string folder = Caching.PathOf(this);
                if (folder == null || !Directory.Exists(folder))
                {
                    return 0;
                }
                long total = 0;
                foreach (string name in Directory.GetDirectories(folder))
                {
                    foreach (string file in Directory.GetFiles(name, Caching.DataFileName, SearchOption.AllDirectories))
                    {
                        total += new FileInfo(file).Length;
                    }
                }
                return total;
            }
        }

        /// <summary>Deletes every bundle version kept in this cache.</summary>
        public bool ClearCache()
        {
            string folder = Caching.PathOf(this);
            if (folder == null || !Directory.Exists(folder))
            {
                return false;
            }
            foreach (string name in Directory.GetDirectories(folder))
            {
                Caching.DeleteVersions(name, null);
            }
            return true;
        }
    }

    public static class Caching
    {
        internal const string DataFileName = "__data";

        // Index 0 stands for the default cache (its folder follows persistentDataPath); added caches follow.
        private static readonly List<string> addedPaths = new List<string>();
        private static int writeHandle = 1;

        public static bool ready
        {
            get { return true; }
        }

        public static Cache defaultCache
        {
            get { return new Cache(1); }
        }

        public static Cache currentCacheForWriting
        {
            get { return new Cache(writeHandle); }
            set
            {
                if (PathOf(value) == null)
                {
                    throw new ArgumentException("Cache is not valid");
                }
                writeHandle = value.handle;
            }
        }

        public static Cache GetCacheByPath(string cachePath)
        {
            string full = Path.GetFullPath(cachePath);
            for (int handle = 1; handle <= addedPaths.Count + 1; handle++)
            {
                string candidate = PathOf(new Cache(handle));
                if (string.Equals(Path.GetFullPath(candidate), full, StringComparison.Ordinal))
                {
                    return new Cache(handle);
                }
            }
            return new Cache(0);
        }

        public static Cache AddCache(string cachePath)
        {
            if (!Directory.Exists(cachePath))
            {
                throw new ArgumentException("Cache path '" + cachePath + "' doesn't exist.");
            }
            Cache existing = GetCacheByPath(cachePath);
            if (existing.valid)
            {
                return existing;
            }
            addedPaths.Add(Path.GetFullPath(cachePath));
            return new Cache(addedPaths.Count + 1);
        }

        /// <summary>Whether a bundle of the URL's file name is kept in any cache at this version.</summary>
        public static bool IsVersionCached(string url, Hash128 hash)
        {
            return FindCached(BundleName(url), hash) != null;
        }

        /// <summary>Deletes every kept version of the named bundle but this one, in every cache.</summary>
        public static bool ClearOtherCachedVersions(string assetBundleName, Hash128 hash)
        {
            foreach (string folder in AllFolders())
            {
                string bundleFolder = Path.Combine(folder, assetBundleName);
                if (Directory.Exists(bundleFolder))
                {
                    DeleteVersions(bundleFolder, hash.ToString());
                }
            }
            return true;
        }

        internal static string PathOf(Cache cache)
        {
            if (cache.handle == 1)
            {
                string folder = Path.Combine(Application.persistentDataPath, "UnityCache");
                Directory.CreateDirectory(folder);
                return folder;
            }
            if (cache.handle >= 2 && cache.handle - 2 < addedPaths.Count)
            {
                return addedPaths[cache.handle - 2];
            }
            return null;
        }

        private static IEnumerable<string> AllFolders()
        {
            for (int handle = 1; handle <= addedPaths.Count + 1; handle++)
            {
                yield return PathOf(new Cache(handle));
            }
        }

        internal static void DeleteVersions(string bundleFolder, string keep)
        {
            foreach (string version in Directory.GetDirectories(bundleFolder))
            {
                if (keep == null || Path.GetFileName(version) != keep)
                {
                    Directory.Delete(version, true);
                }
            }
        }

        /// <summary>The bundle name Unity keys its cache on: the last segment of the URL's path.</summary>
        internal static string BundleName(string url)
        {
            string path = url ?? "";
            int cut = path.IndexOfAny(new[] { '?', '#' });
            if (cut >= 0)
            {
                path = path.Substring(0, cut);
            }
            return path.Substring(path.LastIndexOfAny(new[] { '/', '\\' }) + 1);
        }

        /// <summary>The data file of the named bundle at this version, or null if no cache keeps it.</summary>
        internal static string FindCached(string name, Hash128 hash)
        {
            if (!hash.isValid || string.IsNullOrEmpty(name))
            {
                return null;
            }
            foreach (string folder in AllFolders())
            {
                string file = Path.Combine(folder, name, hash.ToString(), DataFileName);
                if (File.Exists(file))
                {
                    return file;
                }
            }
            return null;
        }

        internal static void Store(string name, Hash128 hash, byte[] data)
        {
            if (!hash.isValid || string.IsNullOrEmpty(name))
            {
                return;
            }
            // Versions stay on disk until ClearCache or ClearOtherCachedVersions deletes them.
            // Unity also removes cached versions on its own once they pass the cache's expiration
            // delay or exceed its space limit, and this stub has nothing that does so.
            string folder = Path.Combine(PathOf(currentCacheForWriting) ?? PathOf(defaultCache), name, hash.ToString());
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, DataFileName), data);
        }
    }
}
