// Stand-in for the native HabProImport project database (PrjLibrary.mdb behind hplc*/as* calls): an in-memory
// database of projects keyed by file path, each a list of resources with their variables' addresses.
namespace HabProImport
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    public static class HabProInvoke
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct str_AsPlcRD
        {
            public string szResourceName;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct str_HabPlcVD
        {
            public uint ulAddr;
        }

        public class Resource
        {
            public string Name;
            public Dictionary<string, uint> Addresses = new Dictionary<string, uint>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>The databases the stand-in knows, by full file path (a test or example fills them).</summary>
        public static readonly Dictionary<string, List<Resource>> Databases = new Dictionary<string, List<Resource>>(StringComparer.OrdinalIgnoreCase);

        private static readonly Dictionary<long, List<Resource>> openProjects = new Dictionary<long, List<Resource>>();
        private static readonly Dictionary<long, Resource> resources = new Dictionary<long, Resource>();
        private static readonly Dictionary<long, long> resourceProject = new Dictionary<long, long>();
        private static long nextHandle = 1;

        public static IntPtr hplcOpen(string path)
        {
            List<Resource> db;
            if (!Databases.TryGetValue(path, out db)) return IntPtr.Zero;
            long h = nextHandle++;
            openProjects[h] = db;
            return new IntPtr(h);
        }

        public static void hplcClose(IntPtr prj)
        {
            openProjects.Remove(prj.ToInt64());
        }

        public static IntPtr hplcGetFirstRes(IntPtr prj)
        {
            List<Resource> db;
            if (!openProjects.TryGetValue(prj.ToInt64(), out db) || db.Count == 0) return IntPtr.Zero;
            return ResourceHandle(prj.ToInt64(), db[0]);
        }

        public static IntPtr hplcGetNextRes(IntPtr res)
        {
            long prj;
            if (!resourceProject.TryGetValue(res.ToInt64(), out prj) || !openProjects.ContainsKey(prj)) return IntPtr.Zero;
            List<Resource> db = openProjects[prj];
            int i = db.IndexOf(resources[res.ToInt64()]) + 1;
            return i < db.Count ? ResourceHandle(prj, db[i]) : IntPtr.Zero;
        }

        public static bool asGetResDescription(IntPtr res, ref str_AsPlcRD description)
        {
            Resource r;
            if (!resources.TryGetValue(res.ToInt64(), out r)) return false;
            description.szResourceName = r.Name;
            return true;
        }

        public static bool hplcGetVarDescription(IntPtr res, string variableName, ref str_HabPlcVD description)
        {
            Resource r;
            uint addr;
            if (!resources.TryGetValue(res.ToInt64(), out r) || !r.Addresses.TryGetValue(variableName, out addr)) return false;
            description.ulAddr = addr;
            return true;
        }

        private static IntPtr ResourceHandle(long prj, Resource r)
        {
            long h = nextHandle++;
            resources[h] = r;
            resourceProject[h] = prj;
            return new IntPtr(h);
        }
    }
}
