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
    }
}
