/*
 * Identifies a .NET type by its full name plus an assembly string, saves and reads that pair as
 * two XML attributes, and resolves it back to a runtime Type or an instance. Resolution runs
 * GetObject → GetStoredType → CreateType → GetAssembly, and each stage keeps a process-wide static
 * cache under its own lock. The assembly string is either a GAC display name or a path relative to
 * ObjectCatalog.CommonProgramPath, as produced by GetAssemblyString. Loading tries that path under
 * CommonProgramPath, then under ApplicationPath, then falls back to Assembly.Load. Resolution
 * failures mostly come back as ResponseMessage results wrapping an ExceptionResult, while the
 * constructors and GetAssemblyString throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using ElnoVan;
using BRIROTO.BasicObjects;

namespace BRIROTO.DataModel.ConfigXml
{
    /// <summary>
    /// Two instances are equal when both strings match exactly under ordinal comparison, which lets
    /// them serve as dictionary keys.
    /// </summary>
    public class TypeInfo :
        IEquatable<TypeInfo>
    {
        public string Type { get; private set; }
        public string Assembly { get; private set; }

        public TypeInfo(string type, string assembly)
        {
            Type = type;
            Assembly = assembly;
        }
        /// <summary>
        /// Creating an instance from a type outside the GAC and outside CommonProgramPath throws an
        /// ArgumentException from GetAssemblyString.
        /// </summary>
        public TypeInfo(Type type)
        {
            Type = type.FullName;
            Assembly = GetAssemblyString(type.Assembly);
        }
        /// <summary>
        /// The reader must be positioned on the element. Afterwards it is left on the Assembly
        /// attribute, so the caller may need MoveToElement before it reads on.
        /// </summary>
        public TypeInfo(XmlReader readerAtElement)
        {
            if (!readerAtElement.MoveToAttribute(m_strXmlTag_Type))
            {
                throw new Exception("No Type saved in Element");
            }
            Type = readerAtElement.Value;
            if (!readerAtElement.MoveToAttribute(m_strXmlTag_Assembly))
            {
                throw new Exception("No Assembly saved in Element");
            }
            Assembly = readerAtElement.Value;
        }
        /// <summary>
        /// A missing attribute makes the indexer return null, which is turned into an exception.
        /// </summary>
        public TypeInfo(XmlNode node)
        {
            XmlAttribute attr = node.Attributes[m_strXmlTag_Type];
            if (attr == null)
            {
                throw new Exception("No Type saved in Node");
            }
            Type = attr.Value;
            attr = node.Attributes[m_strXmlTag_Assembly];
            if (attr == null)
            {
                throw new Exception("No Assembly saved in Node");
            }
            Assembly = attr.Value;
        }

        /// <summary>
        /// Save and both XML constructors share these attribute names, so changing one makes files
        /// saved earlier unreadable.
        /// </summary>
        private const string m_strXmlTag_Type = "Type";
        private const string m_strXmlTag_Assembly = "Assembly";

        /// <summary>
        /// These caches are keyed by the raw assembly string, by the "Type#Assembly" key and by the
        /// resolved Type. Two TypeInfos whose strings differ but which resolve to the same Type
        /// therefore share one cached object. No entry is ever removed.
        /// </summary>
        private static Dictionary<string, Assembly> m_Assemblies = new Dictionary<string, Assembly>();
        private static Dictionary<string, Type> m_Types = new Dictionary<string, Type>();
        private static Dictionary<Type, ICatalogObject> m_CachedObjects = new Dictionary<Type, ICatalogObject>();

        /// <summary>
        /// The lock is released before CreateType runs. Two threads that both miss the cache both
        /// resolve the type, and the indexer assignment lets the later one overwrite the entry
        /// without a duplicate-key error.
        /// </summary>
        public ResponseMessage<Type> GetStoredType()
        {
            try
            {
                string key = TypeAssemblyKey;
                Type t;
                lock (m_Types)
                {
                    if (m_Types.TryGetValue(key, out t))
                    {
                        return new ResponseMessage<Type>(t, DateTime.MinValue);
                    }
                }

                var response = CreateType();
                if (!response.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<Type>(response.ResultInfo);
                }
                else
                {
                    t = response.ResponseData;
                    lock (m_Types) { m_Types[key] = t; }
                    return new ResponseMessage<Type>(t, DateTime.MinValue);
                }
            }
            catch (Exception e)
            {
                if (ObjectCatalog.logger.IsErrorEnabled)
                {
                    ObjectCatalog.logger.Error("Unexpected exception: GetType", e);
                }
                return new ResponseMessage<Type>(new ExceptionResult(e));
            }
        }
        /// <summary>
        /// The caller must have opened the element with WriteStartElement and written no content
        /// yet, because XmlWriter requires attributes to come before content.
        /// </summary>
        public void Save(XmlWriter writerAtElement)
        {
            writerAtElement.WriteAttributeString(m_strXmlTag_Type, Type);
            writerAtElement.WriteAttributeString(m_strXmlTag_Assembly, Assembly);
        }
        /// <summary>
        /// On the first call for a Type an instance is created. If it is an ICatalogObject it is
        /// kept as a prototype and the caller gets CloneWithoutData; later calls clone that
        /// prototype. Instances of other types are not cached, so each call creates a new one.
        /// Creation runs inside the lock, so callers for every type wait on it.
        /// </summary>
        public ResponseMessage<object> GetObject()
        {
            var t = GetStoredType();
            if (!t.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<object>(t);
            }
            ICatalogObject o;
            // This lock guards only the object cache. The type and assembly dictionaries take
            // their own locks.
            lock (m_CachedObjects)
            {
                if (m_CachedObjects.TryGetValue(t.ResponseData, out o))
                {
                    return new ResponseMessage<object>(o.CloneWithoutData(), DateTime.MinValue);
                }
                try
                {
                    object ret = CreateObject(t.ResponseData);
                    o = ret as ICatalogObject;
                    if (o.IsNotNull())
                    {
                        m_CachedObjects[t.ResponseData] = o;
                        ret = o.CloneWithoutData();
                    }
                    return new ResponseMessage<object>(ret, DateTime.MinValue);
                }
                catch (Exception e)
                {
                    if (ObjectCatalog.logger.IsErrorEnabled)
                    {
                        ObjectCatalog.logger.Error("Unexpected exception: GetObject", e);
                    }
                    return new ResponseMessage<object>(new ExceptionResult(e));
                }
            }
        }

        private static object CreateObject(Type t)
        {
            // Passing true allows a non-public parameterless constructor. A type without any
            // parameterless constructor throws, and GetObject logs that and reports it as an
            // error.
            return Activator.CreateInstance(t, true);
        }
        private ResponseMessage<Type> CreateType()
        {
            var a = GetAssembly();
            if (!a.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<Type>(a.ResultInfo);
            }
            try
            {
                // This overload returns null for an unknown name instead of throwing, hence the
                // explicit null check.
                Type t = a.ResponseData.GetType(Type);
                if (t.IsNull())
                {
                    return new ResponseMessage<Type>(new ExceptionResult(
                        new Exception(string.Format("Type {0} does not exist in assembly {1}", Type, Assembly))));
                }
                return new ResponseMessage<Type>(t, DateTime.MinValue);
            }
            catch (Exception e)
            {
                return new ResponseMessage<Type>(new ExceptionResult(e));
            }
        }
        private ResponseMessage<Assembly> GetAssembly()
        {
            Assembly a;
            lock (m_Assemblies)
            {
                if (m_Assemblies.TryGetValue(Assembly, out a))
                {
                    return new ResponseMessage<Assembly>(a, DateTime.MinValue);
                }
            }
            bool hasGoodPath = true;
            foreach (char c in Path.GetInvalidPathChars())
            {
                if (Assembly.Contains(c))
                {
                    hasGoodPath = false;
                    break;
                }
            }
            if (hasGoodPath)
            {
                string assemblyFileName = Path.GetFileName(Assembly);
                foreach (char c in Path.GetInvalidFileNameChars())
                {
                    if (assemblyFileName.Contains(c))
                    {
                        hasGoodPath = false;
                        break;
                    }
                }
            }
            try
            {
                if (hasGoodPath)
                {
                    // Relative strings are appended directly to CommonProgramPath and
                    // ApplicationPath, matching GetAssemblyString, which strips exactly the full
                    // CommonProgramPath prefix. A rooted path is loaded only if the file exists.
                    if (Path.IsPathRooted(Assembly))
                    {
                        if (File.Exists(Assembly))
                        {
                            a = System.Reflection.Assembly.LoadFrom(Assembly);
                        }
                    }
                    else
                    {
                        if (File.Exists(ObjectCatalog.CommonProgramPath + Assembly))
                        {
                            a = System.Reflection.Assembly.LoadFrom(ObjectCatalog.CommonProgramPath + Assembly);
                        }
                        else if (File.Exists(ObjectCatalog.ApplicationPath + Assembly))
                        {
                            a = System.Reflection.Assembly.LoadFrom(ObjectCatalog.ApplicationPath + Assembly);
                        }
                    }
                }
                // If no file was found, the string is treated as an assembly name. A failed load
                // throws, is logged, and is returned as an error result.
                if (object.ReferenceEquals(a, null))
                {
                    a = System.Reflection.Assembly.Load(Assembly);
                }
            }
            catch (Exception e)
            {
                if (ObjectCatalog.logger.IsErrorEnabled)
                {
                    ObjectCatalog.logger.Error("Unexpected exception: GetAssembly", e);
                }
                return new ResponseMessage<Assembly>(new ExceptionResult(e));
            }
            // Only assemblies that loaded successfully are cached, so a failed load is retried on
            // the next call.
            lock (m_Assemblies) { m_Assemblies[Assembly] = a; }
            return new ResponseMessage<Assembly>(a, DateTime.MinValue);
        }

        /// <summary>
        /// The key joins both strings with '#', for example "A.B#Mods\A.dll".
        /// </summary>
        private string TypeAssemblyKey
        {
            get { return Type + "#" + Assembly; }
        }
        private static string GetAssemblyString(Assembly assembly)
        {
            if (assembly.GlobalAssemblyCache)
            {
                return assembly.FullName;
            }
            string loc = assembly.Location;
            // This prefix test is case-sensitive and culture-sensitive. Any assembly outside the
            // install folder and the GAC cannot be saved and throws here.
            // The full path of the folder is the same text on Windows; under Mono it maps the
            // backslash of an empty CommonProgramFiles to the root.
            string commonProgramPath = Path.GetFullPath(ObjectCatalog.CommonProgramPath);
            // For example, a full CommonProgramPath of "C:\P\" and a location of "C:\P\Mods\A.dll"
            // give "Mods\A.dll". GetAssembly later resolves that as "C:\P\" + "Mods\A.dll".
            if (loc.StartsWith(commonProgramPath))
            {
                return loc.Substring(commonProgramPath.Length);
            }

            throw new ArgumentException("object to save is from an assembly that is outside of the installed directory and GAC");
        }

        /// <summary>
        /// A null argument gives false through IsNotNull.
        /// </summary>
        public bool Equals(TypeInfo other)
        {
            return other.IsNotNull() &&
                this.Type == other.Type &&
                this.Assembly == other.Assembly;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TypeInfo);
        }

        /// <summary>
        /// The hash combines the same two strings that Equals compares, which keeps hashing
        /// consistent with equality.
        /// </summary>
        public override int GetHashCode()
        {
            return IntHashAlgorithm.GetHashCode(new object[] { Type, Assembly });
        }
    }
}
