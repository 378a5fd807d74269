/*
 * Builds a node from a native file connection by handing the connection's stream to a new
 * NativeFileSave and returning its Load result. CloneWithoutData gives a fresh empty translator,
 * and the reported source version is NativeFileSave.Version1.
 */
using BRIROTO.BasicObjects;
using System;

namespace BRIROTO.DataModel.UseFile
{
    /// <summary>
    /// Translators can not save data into the object model at this time.
    /// </summary>
    public class NativeFileTranslator : Translator, INativeNodeTranslator
    {
        protected override Translator CloneWithoutData()
        {
            return new NativeFileTranslator();
        }

        public override Version DataSourceVersion
        {
            get { return NativeFileSave.Version1; }
        }

        #region INativeNodeTranslator Members

        public ResponseMessage<INode> CreateNode()
        {

            // Connection must implement INativeFileConnection for its stream to be read.
            INativeFileConnection connection = Connection as INativeFileConnection;

            NativeFileSave save = new NativeFileSave();

            return save.Load(connection.FileStream);
            
        }

        #endregion
    }
}
