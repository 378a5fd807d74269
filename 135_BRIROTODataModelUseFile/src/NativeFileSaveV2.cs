/*
 * Loads and saves a node in the ".iuux" native format, always buffering through an in-memory
 * ChunkedMemoryStream. Loading from a file copies the whole file into memory and then runs the
 * stream Load, which hands parsing to NativeSaving.Load. Saving to a file first lets the node
 * write itself into memory and only then copies that buffer into the file. The extension
 * description is taken from NativeFileSave, so both formats show the same text.
 */
using BRIROTO.BasicObjects;
using ElnoVan;
using System;
using System.Collections.Generic;
using System.IO;

namespace BRIROTO.DataModel.UseFile
{
    public partial class NativeFileSaveV2 : IFileSaving, INativeSaveLoad
    {

        //********************************************************
        #region Constants
        public const string NativeFileExtensionV2 = ".iuux";

        #endregion


        #region IFileSaving Properties

        public string FileExtension
        {
            get { return NativeFileExtensionV2; }
        }
        public string FileExtensionDescription
        {
            get { return NativeFileSave.NativeExtensionDescription; } 
        }

        #endregion


        //********************************************************
        #region INativeSaveLoad Functions


        public ResponseMessage<INode> Load(System.IO.Stream loadStream)
        {
            return NativeSaving.Load(loadStream, "stream");
        }

        public void Save(INode node, Stream saveStream)
        {
            node.Save(saveStream);
        }




        #endregion

        //********************************************************
        #region Functions

        public ResponseMessage<INode> Load(string loadFile)
        {
            // make a full copy
            using (Stream dataOut = new ChunkedMemoryStream())
            {
                using (Stream dataIn = new System.IO.FileStream(loadFile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    StreamHelper.CopyTo(dataIn, dataOut);
                }

                // Rewind after the copy; otherwise Load would start at the end of the buffer and
                // read nothing.
                dataOut.Position = 0;

                // The file handle is already closed here, and the memory buffer is disposed only
                // after Load returns.
                return Load(dataOut);
            }
        }

        public void Save(INode node, string saveFile)
        {
            using (Stream dataOut = new ChunkedMemoryStream())
            {

                // The node is written fully to memory before the file is opened, so a Save that
                // throws never creates or truncates the target file.
                Save(node, dataOut);

                // Rewind so the copy starts from the first byte the node wrote.
                dataOut.Position = 0;

                // FileMode.Create makes a new file or truncates an existing one.
                using (Stream dataInOut = new System.IO.FileStream(saveFile, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    StreamHelper.CopyTo(dataOut, dataInOut);
                }

            }

        }


        #endregion


    }
}
