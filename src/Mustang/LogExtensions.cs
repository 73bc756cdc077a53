using log4net;
using log4net.Core;

namespace NORVOLOR.Mustang
{
    /// <summary>
    /// Logging at levels that <see cref="ILog"/> has no method for.
    /// </summary>
    public static class LogExtensions
    {
        /// <summary>
        /// Logs the message at <see cref="Level.Notice"/>.
        /// </summary>
        public static void Notice(this ILog log, object message)
        {
            log.Logger.Log(typeof(LogExtensions), Level.Notice, message, null);
        }
    }
}
