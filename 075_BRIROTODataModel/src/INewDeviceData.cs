#region Using Directives

using System.Drawing;
using BRIROTO.BasicObjects;

#endregion Using Directives
namespace BRIROTO.DataModel
{
    /// <summary>
    /// Wraps a node that is merely a template for a new node instantiation along with user freindly 
    /// data.
    /// </summary>
    public interface INewDeviceData
    {
        /// <summary>
        /// Method that should be called once a user decides to create an instance of this class
        /// </summary>
        /// <returns>A new instance of the node that this class wraps</returns>
        ResponseMessage<INode> CreateMe();

        /// <summary>
        /// Image, Name and Classification are read-only data describing the wrapped template.
        /// CreateMe is the only member that yields a node.
        /// </summary>
        Image Image { get; }
        string Name { get; }
        string Classification { get; }
    }
}
