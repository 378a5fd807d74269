using BRIROTO.BasicObjects;

namespace BRIROTO.DataModel
{
    /// <summary>
    /// Pausing a connection (099 DisconnectProc) is pausing the timed updates on it: TimedUpdates.Pause/Resume
    /// under the names the callers use.
    /// </summary>
    public static class ConnectionUpdatesPause
    {
        public static void Pause(this IConnection connection)
        {
            TimedUpdates.Pause(connection);
        }

        public static void Resume(this IConnection connection)
        {
            TimedUpdates.Resume(connection);
        }
    }
}
