// Stand-in for the Visual Studio shell's local registry (SLocalRegistry): its roots under HKCU, the user settings under
// Software\VsShellHost and the configuration under Software\VsShellHost_Config. The shell makes its configuration when
// it starts from the registration that its packages' attributes write; here the configuration starts empty in each
// process and Register writes a package's registration into it (the context members that the registered packages'
// attributes read; the others, which nothing here calls, are not supported).
using System;
using System.IO;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;

namespace VsShellHost
{
    public class LocalRegistry : ILocalRegistry4
    {
        public const string UserSettingsRoot = @"Software\VsShellHost";
        public const string ConfigurationRoot = UserSettingsRoot + "_Config";

        public LocalRegistry()
        {
            Registry.CurrentUser.DeleteSubKeyTree(ConfigurationRoot, false);
            Registry.CurrentUser.CreateSubKey(ConfigurationRoot).Close();
            Registry.CurrentUser.CreateSubKey(UserSettingsRoot).Close();
        }

        public int GetLocalRegistryRootEx(uint dwRegType, out uint pdwRegRootHandle, out string pbstrRoot)
        {
            pdwRegRootHandle = unchecked((uint)__VsLocalRegistryRootHandle.RegHandle_CurrentUser);
            pbstrRoot = dwRegType == (uint)__VsLocalRegistryType.RegType_Configuration ? ConfigurationRoot : UserSettingsRoot;
            return 0;
        }

        public int RegisterClassObject(ref Guid rclsid, out uint pdwCookie) { throw new NotSupportedException(); }
        public int RevokeClassObject(uint dwCookie) { throw new NotSupportedException(); }
        public int RegisterInterface(ref Guid riid) { throw new NotSupportedException(); }

        /// <summary>Writes the registration of the package's attributes into the shell's configuration.</summary>
        public static void Register(Type package)
        {
            using (RegistryKey root = VSRegistry.RegistryRoot(new ServiceProvider(ShellHost.Instance), __VsLocalRegistryType.RegType_Configuration, true))
            {
                Context context = new Context(root, package);
                foreach (RegistrationAttribute attribute in package.GetCustomAttributes(typeof(RegistrationAttribute), true))
                    attribute.Register(context);
            }
        }

        private class Context : RegistrationAttribute.RegistrationContext
        {
            private readonly RegistryKey m_Root;
            private readonly Type m_Package;

            public Context(RegistryKey root, Type package)
            {
                m_Root = root;
                m_Package = package;
            }

            public override string CodeBase { get { return m_Package.Assembly.CodeBase; } }
            public override string ComponentPath { get { throw new NotSupportedException(); } }
            public override Type ComponentType { get { return m_Package; } }
            public override string InprocServerPath { get { return "mscoree.dll"; } }
            public override TextWriter Log { get { return TextWriter.Null; } }
            public override RegistrationMethod RegistrationMethod { get { return RegistrationMethod.CodeBase; } }
            public override string RootFolder { get { throw new NotSupportedException(); } }
            public override RegistrationAttribute.Key CreateKey(string name) { return new Key(m_Root.CreateSubKey(name)); }
            public override string EscapePath(string str) { throw new NotSupportedException(); }
            public override void RemoveKey(string name) { throw new NotSupportedException(); }
            public override void RemoveKeyIfEmpty(string name) { throw new NotSupportedException(); }
            public override void RemoveValue(string keyname, string valuename) { throw new NotSupportedException(); }
        }

        private class Key : RegistrationAttribute.Key
        {
            private readonly RegistryKey m_Key;

            public Key(RegistryKey key) { m_Key = key; }
            public override void Close() { m_Key.Close(); }
            public override RegistrationAttribute.Key CreateSubkey(string name) { throw new NotSupportedException(); }
            public override void SetValue(string valueName, object value) { m_Key.SetValue(valueName ?? string.Empty, value); }
        }
    }
}
