/*
 * Event arguments that carry four values set once by the constructor: an update source, the data,
 * a result and a store; private setters stop outside code from changing them.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.Storage;

namespace BRIROTO.DataModel
{
    public class ConfigDataWritten : EventArgs
    {
        public KindredData Data { get; private set; }
        public ResultInfo Result { get; private set; }
        public IUpdateValue Source { get; private set; }
        public MelvizaStore ConfigData { get; private set; }
        /// <summary>
        /// Stores each argument as given, with no null checks, so any property can be null.
        /// </summary>
        public ConfigDataWritten( IUpdateValue source, KindredData data, ResultInfo result, MelvizaStore configData )
        {
            Source = source;
            Data = data;
            Result = result;
            ConfigData = configData;
        }
    }
}
