/*
 * Builds readable exception messages for a type that does not match an expected type or set of
 * types. Each constructor passes its arguments to one of two MakeMessage overloads, and the result
 * becomes the base exception message. The single-type constructor casts null to IEnumerable<Type>
 * so that the list overload is chosen, and that overload gives the generic message.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace TorvaZa.ConnectedComponentsWorkbench.Utilities
{
    /// <summary>Represents a Type mismatch exception.</summary>
    public class TypeMismatchException : ApplicationException
    {
        #region Public Constructor Methods

        /// <summary>
        /// Constructor for a Type that does not match the expected Type.
        /// </summary>
        /// <param name="type">Type that could not be assigned.</param>
        public TypeMismatchException(Type type)
            : base(MakeMessage(type, (IEnumerable<Type>)null))
        {
        }

        public TypeMismatchException(Type type, Type expectedType)
            : base(MakeMessage(type, expectedType))
        {
        }

        public TypeMismatchException(Type type, IEnumerable<Type> expectedTypes)
            : base(MakeMessage(type, expectedTypes))
        {
        }
        #endregion


        #region Private function


        private static string MakeMessage(Type type, Type expectedType)
        {
            string typeName1 = type.Name, typeName2 = expectedType.Name;
            // When the short names are equal, the code falls back to full names and then to
            // assembly-qualified names, so the message names two distinguishable types. For
            // example, two types both called Item in different namespaces are shown by their full
            // names.
            if (typeName1 == typeName2)
            {
                typeName1 = type.FullName;
                typeName2 = expectedType.FullName;

                if (typeName1 == typeName2)
                {
                    typeName1 = type.AssemblyQualifiedName;
                    typeName2 = expectedType.AssemblyQualifiedName;
                }
            }

            return string.Format("Type '{0}' does not match expected Type '{1}'.", typeName1, typeName2);
        }


        private static string MakeMessage(Type type, IEnumerable<Type> expectedTypes)
        {
            string typeName = type.Name;
            string message = string.Empty;

            // A null or empty list of expected types gives the generic message.
            if (expectedTypes == null || expectedTypes.Count() == 0)
            {
                message = string.Format("Type '{0}' does not match the expected Type.", typeName);
            }
            else
            {
                // Expected types Int32 and String appear as "(Int32, String)".
                string expectedTypeNames = string.Join(", ", expectedTypes.Select(t => t.Name).ToArray());
                message = string.Format("Type '{0}' is not one of the expected types: ({1})", typeName, expectedTypeNames);
            }

            return message;
        }

        #endregion
    }
}
