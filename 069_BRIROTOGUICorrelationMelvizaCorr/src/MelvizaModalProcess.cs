using System;
using log4net;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.Utilities;

namespace BRIROTO.GUI.Correlation.MelvizaCorrelation
{
    public class MelvizaModalProcess
    {
        private class AsyncInfo<T>
        {
            public Action<T> Process;

            public T ProcessData;

            private System.Windows.Forms.IWin32Window topForm;

            private System.Threading.SynchronizationContext MainContext;
        }

        internal static ILog logger = LogManager.GetLogger(typeof(MelvizaModalProcess));

        /// <summary>
        /// Unwraps the result of a response so it can be handled like any other ResultInfo.
        /// </summary>
        private static ResultInfo ConvertToResultInfo(ResponseMessage response)
        {
            return response.ResultInfo;
        }

        /// <summary>
        /// Before a project is saved, uploads each node that can be uploaded (an online device), so
        /// the saved files hold what the devices hold. A failed upload is logged and the save goes on.
        /// </summary>
        public static void UploadNodesForSave(System.Collections.Generic.List<ModalProcessNodeInfo> nodes, System.Windows.Forms.IWin32Window owner)
        {
            foreach (ModalProcessNodeInfo info in nodes)
            {
                if (info.Node != null && info.Node.CanUploadFull)
                {
                    ResultInfo result = ConvertToResultInfo(info.Node.UploadFull(LongTaskData.GetDefault(), true));
                    if (!result.IsSuccess)
                    {
                        logger.WarnFormat("Upload of {0} before saving failed: {1}", info.NodeName, result);
                    }
                }
            }
        }
    }
}
