using System.Runtime.CompilerServices;
using System.IO;
using BRIROTO.BasicObjects;

namespace BRIROTO.DataModel.UseFile
{
    #region General Interfaces

    /// <summary>
    /// Values start at 1, so a default of zero matches neither member.
    /// </summary>
    public enum FileSaveAmount
    {
        Module = 1,
        Node = 2,
    }

    /// <summary>
    /// MELVIZA data model objects implement this interface to handle saving in native file format(s).
    /// </summary>
    public interface IFileSaving
    {
        /// <summary>
        /// Tells whether saving covers a whole module or a single node.
        /// </summary>
        FileSaveAmount SaveAmount { get;}
        string FileExtension { get;}
        string FileExtensionDescription { get;}

        /// <summary>
        /// Saves the configuration data and sub-module (recursivly) to a native
        /// format XML file.
        /// </summary>
        /// <param name="file">File path and name to save XML to.</param>
        /// <remarks>Only applicable to module MELVIZA structures, throws exception otherwise.</remarks>
        void Save(string file);

    }

    /// <summary>
    /// Translators implement this interface to create a node from native data.
    /// </summary>
    public interface INativeNodeTranslator
    {
        ResponseMessage<INode> CreateNode();
    }
    #endregion
}
