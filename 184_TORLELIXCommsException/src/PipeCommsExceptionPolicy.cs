namespace TORLELIX.CommsException
{
    /// <summary>
    /// The pipe communication exception policy under the TORLELIX name; the behaviour is the
    /// shared SELDALOR policy's.
    /// </summary>
    public class PipeCommsExceptionPolicy : SELDALOR.CCWCommsExceptions.PipeCommsExceptionPolicy
    {
        public PipeCommsExceptionPolicy()
        {
        }

        public PipeCommsExceptionPolicy(bool quiet) : base(quiet)
        {
        }
    }
}
