using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.VisualStudio.Shell;
using SELDALOR.CatalogService;
using Xunit;

namespace Sweep.Tests
{
    public class CatalogServiceTests
    {
        /// <summary>
        /// In-memory key that only records values; subkeys get a fresh key that is discarded.
        /// </summary>
        private class MemoryKey : RegistrationAttribute.Key
        {
            public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
            public override void Close() { }
            public override RegistrationAttribute.Key CreateSubkey(string name) { return new MemoryKey(); }
            public override void SetValue(string valueName, object value) { Values[valueName] = value; }
        }

        private class MemoryContext : RegistrationAttribute.RegistrationContext
        {
            public readonly Dictionary<string, MemoryKey> Keys = new Dictionary<string, MemoryKey>();
            public override string CodeBase { get { return null; } }
            public override string ComponentPath { get { return null; } }
            public override Type ComponentType { get { return null; } }
            public override string InprocServerPath { get { return null; } }
            public override TextWriter Log { get { return TextWriter.Null; } }
            public override RegistrationMethod RegistrationMethod { get { return RegistrationMethod.Default; } }
            public override string RootFolder { get { return null; } }
            /// <summary>
            /// CreateKey replaces any key of the same name, so only the values of the last
            /// registration remain.
            /// </summary>
            public override RegistrationAttribute.Key CreateKey(string name) { return Keys[name] = new MemoryKey(); }
            public override string EscapePath(string str) { return str; }
            public override void RemoveKey(string name) { Keys.Remove(name); }
            public override void RemoveKeyIfEmpty(string name) { }
            public override void RemoveValue(string keyname, string valuename) { }
        }

        /// <summary>
        /// The attribute registers the catalog under this GUID.
        /// </summary>
        [System.Runtime.InteropServices.Guid("6F1C2B8E-0D4A-4C7E-9E51-2B7A3C1D9F40")]
        private class Catalog { }

        [Fact]
        public void RegisterWritesTheCatalogClassAssemblyAndPriorityUnderItsGuidAndUnregisterRemovesIt()
        {
            CcwCatalogServiceAttribute attribute = new CcwCatalogServiceAttribute(typeof(Catalog), 7);
            MemoryContext context = new MemoryContext();

            attribute.Register(context);

            // The key name is CcwCatalogContrib\ followed by the GUID in lower case, in braces.
            Dictionary<string, object> values = context.Keys[@"CcwCatalogContrib\{6f1c2b8e-0d4a-4c7e-9e51-2b7a3c1d9f40}"].Values;
            Assert.Equal(typeof(Catalog).FullName, values["Class"]);
            Assert.Equal(typeof(Catalog).Assembly.FullName, values["Assembly"]);
            // Priority is stored as a ushort. A boxed int 7 would not be equal to it.
            Assert.Equal((ushort)7, values["Priority"]);

            attribute.Unregister(context);
            // Unregister removes the whole key, so no key remains.
            Assert.Empty(context.Keys);
        }
    }
}
