using System.Threading;

namespace TORLELIX.Utility
{
    public static class UniqueIDGenerator
    {
        private static int lastId_;

        /// <summary>
        /// A new id on every call within the process, starting at 1.
        /// </summary>
        public static int GenerateId()
        {
            return Interlocked.Increment(ref lastId_);
        }
    }
}
