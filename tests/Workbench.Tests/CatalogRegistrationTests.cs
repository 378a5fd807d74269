using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.VisualStudio.Shell;
using SELDALOR.CatalogService;
using Xunit;

namespace Workbench.Tests
{
    // A catalog provider's registration attribute (152) writes where the catalog package looks for providers.
    public class CatalogRegistrationTests
    {
        private class Catalog
        {
        }

        private class FakeKey : RegistrationAttribute.Key
        {
            public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

            public override void Close()
            {
            }

            public override RegistrationAttribute.Key CreateSubkey(string name)
            {
                return new FakeKey();
            }

            public override void SetValue(string valueName, object value)
            {
                Values[valueName] = value;
            }
        }

        private class FakeContext : RegistrationAttribute.RegistrationContext
        {
            public readonly Dictionary<string, FakeKey> Keys = new Dictionary<string, FakeKey>();

            public override string CodeBase { get { return null; } }
            public override string ComponentPath { get { return null; } }
            public override Type ComponentType { get { return null; } }
            public override string InprocServerPath { get { return null; } }
            public override TextWriter Log { get { return TextWriter.Null; } }
            public override RegistrationMethod RegistrationMethod { get { return RegistrationMethod.Default; } }
            public override string RootFolder { get { return null; } }

            public override RegistrationAttribute.Key CreateKey(string name)
            {
                return Keys[name] = new FakeKey();
            }

            public override string EscapePath(string str)
            {
                return str;
            }

            public override void RemoveKey(string name)
            {
                Keys.Remove(name);
            }

            public override void RemoveKeyIfEmpty(string name)
            {
            }

            public override void RemoveValue(string keyname, string valuename)
            {
            }
        }

        [Fact]
        public void Register_writes_class_assembly_and_priority_under_the_catalog_guid_and_unregister_removes_it()
        {
            var attribute = new CcwCatalogServiceAttribute(typeof(Catalog), 7);
            var context = new FakeContext();
            string keyName = @"CcwCatalogContrib\" + typeof(Catalog).GUID.ToString("B");

            attribute.Register(context);

            var values = context.Keys[keyName].Values;
            Assert.Equal(typeof(Catalog).FullName, values["Class"]);
            Assert.Equal(typeof(Catalog).Assembly.FullName, values["Assembly"]);
            Assert.Equal((ushort)7, values["Priority"]);

            attribute.Unregister(context);
            Assert.Empty(context.Keys);
        }
    }
}
