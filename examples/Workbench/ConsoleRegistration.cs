// Plays the package registration tool for a catalog provider's registration attribute (152): prints each key and value
// the attribute writes.
using System;
using System.IO;
using Microsoft.VisualStudio.Shell;

class ConsoleRegistration : RegistrationAttribute.RegistrationContext
{
    class Key : RegistrationAttribute.Key
    {
        readonly string name;
        public Key(string name) { this.name = name; }
        public override void Close() { }
        public override RegistrationAttribute.Key CreateSubkey(string subkey) { return new Key(name + @"\" + subkey); }
        public override void SetValue(string valueName, object value) { Console.WriteLine(@"Registered {0}\{1} = {2}", name, valueName, value); }
    }

    public override string CodeBase { get { return null; } }
    public override string ComponentPath { get { return null; } }
    public override Type ComponentType { get { return null; } }
    public override string InprocServerPath { get { return null; } }
    public override TextWriter Log { get { return TextWriter.Null; } }
    public override RegistrationMethod RegistrationMethod { get { return RegistrationMethod.Default; } }
    public override string RootFolder { get { return null; } }
    public override RegistrationAttribute.Key CreateKey(string name) { return new Key(name); }
    public override string EscapePath(string str) { return str; }
    public override void RemoveKey(string name) { Console.WriteLine("Removed {0}", name); }
    public override void RemoveKeyIfEmpty(string name) { }
    public override void RemoveValue(string keyname, string valuename) { }
}
