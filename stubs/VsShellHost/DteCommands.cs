// Stand-in for the Visual Studio shell's commands as its automation model shows them (DTE.Commands): the shell's
// command table by command set and ID, with each command's name (the shell's own command table is not in this code
// base: the host names the commands it offers), and the commands executed by name (DTE.ExecuteCommand), in order.
// The other members, which nothing here calls, are not supported.
using System;
using System.Collections;
using System.Collections.Generic;
using EnvDTE;

namespace VsShellHost
{
    public class DteCommands : Commands
    {
        private readonly List<DteCommand> m_Commands = new List<DteCommand>();

        /// <summary>The commands executed, with their arguments, in the order the shell ran them.</summary>
        public readonly List<Tuple<string, string>> Executed = new List<Tuple<string, string>>();

        /// <summary>The shell offers the command of the command set and ID under name from now on.</summary>
        public void Add(string guid, int id, string name)
        {
            m_Commands.Add(new DteCommand(new Guid(guid).ToString("B").ToUpperInvariant(), id, name));
        }

        /// <summary>The command of the command set and ID; as in the shell, one it doesn't have is refused.</summary>
        public Command Item(object index, int ID)
        {
            string guid = new Guid((string)index).ToString("B").ToUpperInvariant();
            DteCommand command = m_Commands.Find(c => c.Guid == guid && c.ID == ID);
            if (command == null)
                throw new ArgumentException("The command set " + guid + " has no command " + ID + ".");
            return command;
        }

        /// <summary>Records the named command with its arguments (its handler is the shell's); as in the shell, a name it doesn't have is refused.</summary>
        public void Execute(string name, string args)
        {
            if (!m_Commands.Exists(c => c.Name == name))
                throw new ArgumentException("Command \"" + name + "\" is not valid.");
            Executed.Add(Tuple.Create(name, args));
        }

        public void Add(string Guid, int ID, ref object Control) { throw new NotSupportedException(); }
        public object AddCommandBar(string Name, vsCommandBarType Type, object CommandBarParent, int Position) { throw new NotSupportedException(); }
        public Command AddNamedCommand(AddIn AddInInstance, string Name, string ButtonText, string Tooltip, bool MSOButton, int Bitmap, ref object[] ContextUIGUIDs, int vsCommandDisabledFlagsValue) { throw new NotSupportedException(); }
        public void CommandInfo(object CommandBarControl, out string Guid, out int ID) { throw new NotSupportedException(); }
        public IEnumerator GetEnumerator() { throw new NotSupportedException(); }
        public void Raise(string Guid, int ID, ref object CustomIn, ref object CustomOut) { throw new NotSupportedException(); }
        public void RemoveCommandBar(object CommandBar) { throw new NotSupportedException(); }
        public int Count { get { throw new NotSupportedException(); } }
        public DTE DTE { get { throw new NotSupportedException(); } }
        public DTE Parent { get { throw new NotSupportedException(); } }
    }

    /// <summary>A command of the shell: its command set, ID and name.</summary>
    public class DteCommand : Command
    {
        public DteCommand(string guid, int id, string name)
        {
            Guid = guid;
            ID = id;
            Name = name;
        }

        public string Guid { get; private set; }
        public int ID { get; private set; }
        public string Name { get; private set; }
        public string LocalizedName { get { throw new NotSupportedException(); } }
        public bool IsAvailable { get { throw new NotSupportedException(); } }
        public object AddControl(object Owner, int Position) { throw new NotSupportedException(); }
        public void Delete() { throw new NotSupportedException(); }
        public object Bindings { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public Commands Collection { get { throw new NotSupportedException(); } }
        public DTE DTE { get { throw new NotSupportedException(); } }
    }
}
