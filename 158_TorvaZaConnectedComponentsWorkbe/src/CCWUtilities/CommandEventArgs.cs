/*
 * Carries a command name and an untyped argument for an event, with value equality over both so
 * instances can be compared or used as hash keys.
 */
using System;
using System.Text;

namespace TorvaZa.ConnectedComponentsWorkbench.CCWUtilities
{
    public class CommandEventArgs : EventArgs
    {
        public CommandEventArgs(string commandName, object argument)
        {
            CommandName = commandName;
            Argument = argument;
        }

        public string CommandName { get; private set; }

        public object Argument { get; private set; }

        public override bool Equals(object obj)
        {
            bool equals = false;
            CommandEventArgs test = obj as CommandEventArgs;
            if (test != null)
            {
                // The ReferenceEquals checks make two nulls equal; a null Argument only equals
                // another null, because Equals is called only on a non-null one.
                equals = ((object.ReferenceEquals(CommandName, test.CommandName) || (CommandName == test.CommandName)) &&
                          (object.ReferenceEquals(Argument, test.Argument) || (Argument != null && Argument.Equals(test.Argument))));
            }

            return equals;
        }

        public override int GetHashCode()
        {
            int hashCode1 = (CommandName != null) ? CommandName.GetHashCode() : 0;
            int hashCode2 = (Argument != null) ? Argument.GetHashCode() : 0;
            // Null parts hash as 0, matching Equals treating two nulls as equal.
            return (hashCode1 ^ hashCode2);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Example: name "Open" with an argument gives "Open( arg )"; a null name with no
            // argument gives "<null>()".
            sb.Append(CommandName == null ? "<null>" : (CommandName == string.Empty ? "<>" : CommandName));
            sb.Append(Argument == null ? "()" : "( arg )");

            return sb.ToString();
        }
    }
}
