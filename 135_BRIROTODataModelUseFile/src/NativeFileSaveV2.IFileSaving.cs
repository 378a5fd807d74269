using System;

namespace BRIROTO.DataModel.UseFile
{
    public partial class NativeFileSaveV2
    {
        public FileSaveAmount SaveAmount
        {
            get { return FileSaveAmount.Node; }
        }

        /// <summary>
        /// This saver holds no node of its own; save a node with Save(INode, string).
        /// </summary>
        public void Save(string file)
        {
            throw new NotSupportedException("NativeFileSaveV2 saves a given node: use Save(INode, string).");
        }
    }
}
