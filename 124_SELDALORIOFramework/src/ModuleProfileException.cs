/*
 * Defines the exceptions raised for module profile problems. The base type keeps a description and
 * the causing exception in its own fields, and its ToString joins the two. The derived node-absent
 * exception fixes the description and records which node was missing.
 */
using System;

namespace SELDALOR.IOFramework
{
    /// <summary>
    ///     Module profile exception
    /// </summary>
    class ModuleProfileException : Exception
    {
        /// <summary>
        ///     Constructor
        /// </summary>
        public ModuleProfileException(string description, Exception exception)
        {
            ExceptionDes = description;
            this.innerException = exception;
        }

        /// <summary>
        /// To string
        /// </summary>
        public override string ToString()
        {
            // The two texts are joined with no separator, for example "Node does not exist"
            // followed directly by the inner exception's text. With no inner exception, only the
            // description is returned.
            string inner = string.Empty;
            if (null != this.innerException)
                inner = this.innerException.ToString();
            return ExceptionDes + inner;
        }

        /// <summary>
        /// innerException
        /// </summary>
        protected Exception innerException;
        /// <summary>
        /// ExceptionDes
        /// </summary>
        protected string ExceptionDes;
    }

    /// <summary>
    ///     Module profile node absent exception
    /// </summary>
    class ModuleProfileNodeAbsentException : ModuleProfileException
    {
        /// <summary>
        /// Passes the fixed text "Node does not exist" to the base and keeps the node name in
        /// AbsentNodeName.
        /// </summary>
        public ModuleProfileNodeAbsentException(string nodeName, Exception exception)
            : base("Node does not exist", exception)
        {
            this.AbsentNodeName = nodeName;
        }

        public string AbsentNodeName { get; private set; }
    }
}
