#region Using Directives

using System.IO;
using BRIROTO.BasicObjects;

#endregion Using Directives
namespace BRIROTO.DataModel
{
    #region INativeSaving
    /// <summary>
    /// Unlike INativeSaveLoad, this saves the implementer's own current data and takes no node.
    /// Owner gives the node it belongs to.
    /// </summary>
    public interface INativeSaving
    {
        /// <summary>
        /// Returns the node that owns this module
        /// </summary>
        INode Owner { get; }

        /// <summary>
        /// Save the current data out to a file
        /// </summary>
        void Save(string file);

        /// <summary>
        /// Save the current data out to a stream
        /// </summary>
        void Save(Stream stream);
    }
    #endregion
}
