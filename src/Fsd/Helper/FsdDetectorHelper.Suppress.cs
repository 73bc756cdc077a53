using System;
using log4net.Util;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Fsd.Helper
{
    public partial class FsdDetectorHelper
    {
        /// <summary>
        /// Runs the action; an exception of type <typeparamref name="TException"/> is logged with
        /// the message instead of passed on.
        /// </summary>
        private static void Suppress<TException>(Action action, string message)
            where TException : Exception
        {
            try
            {
                action();
            }
            catch (TException exception)
            {
                Log.WarnExt(() => message, exception);
            }
        }
    }
}
