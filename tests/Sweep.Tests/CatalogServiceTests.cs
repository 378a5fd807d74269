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
            public override RegistrationAttribute.Key CreateKey(string name) { return Keys[name] = new MemoryKey(); }
            public override string EscapePath(string str) { return str; }
            public override void RemoveKey(string name) { Keys.Remove(name); }
            public override void RemoveKeyIfEmpty(string name) { }
            public override void RemoveValue(string keyname, string valuename) { }
        }

        [Fact]
        public void RegisterWritesTheCatalogClassAssemblyAndPriorityUnderItsGuidAndUnregisterRemovesIt()
        {
            CcwCatalogServiceAttribute attribute = new CcwCatalogServiceAttribute(typeof(CatalogServiceTests), 7);
            MemoryContext context = new MemoryContext();
            string key = @"CcwCatalogContrib\" + attribute.CatalogTypeGuid.ToString("B");

            attribute.Register(context);

            Dictionary<string, object> values = context.Keys[key].Values;
            Assert.Equal(typeof(CatalogServiceTests).FullName, values["Class"]);
            Assert.Equal(typeof(CatalogServiceTests).Assembly.FullName, values["Assembly"]);
            Assert.Equal((ushort)7, values["Priority"]);

            attribute.Unregister(context);
            Assert.Empty(context.Keys);
        }
    }
}
