using System;

namespace TORLELIX.Logger
{
    /// <summary>
    /// A log4net logger named after the type that asks for it, under the TORLELIX name; the behaviour is the
    /// shared SELDALOR logger's.
    /// </summary>
    public class BELMEMEXLogger : SELDALOR.Logger.CCWLogger
    {
        private BELMEMEXLogger(Type type) : base(type)
        {
        }

        public static new BELMEMEXLogger GetLogger(Type type)
        {
            return new BELMEMEXLogger(type);
        }
    }
}
