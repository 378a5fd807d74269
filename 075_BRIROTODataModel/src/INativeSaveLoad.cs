#region Using Directives

using System.IO;
using BRIROTO.BasicObjects;

#endregion Using Directives
namespace BRIROTO.DataModel
{
    /// <summary>
    /// Represents the ability for some object to save/load data from disk independent of
    /// a modulestore.
    /// </summary>
    public interface INativeSaveLoad
    {
        /// <summary>
        /// Both Load overloads hand back the created node inside a ResponseMessage&lt;INode&gt;.
        /// Both Save overloads take the INode to write from.
        /// </summary>
        string FileExtension { get; }
        
        /// <summary>
        /// Loads data from a file path into a node
        /// </summary>
        /// <param name="loadFile">File path</param>
        /// <returns>ResponseMessage enclosing the created node</returns>
        ResponseMessage<INode> Load(string loadFile);

        /// <summary>
        /// Saves data from a node to a file path
        /// </summary>
        /// <param name="node">Node to save from</param>
        /// <param name="saveFile">File path</param>
        void Save(INode node, string saveFile);

        /// <summary>
        /// Loads data from a stream into a node
        /// </summary>
        /// <param name="loadStream">Stream to load data from</param>
        /// <returns>ResponseMessage enclosing the created node</returns>
        ResponseMessage<INode> Load(Stream loadStream);

        /// <summary>
        /// Saves data from a node to a stream
        /// </summary>
        /// <param name="node">Node to save from</param>
        /// <param name="saveStream">Stream to save to</param>
        void Save(BRIROTO.DataModel.INode node, Stream saveStream);
    }
}
