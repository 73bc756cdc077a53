using System;
using System.Diagnostics;
using System.Threading;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Tests
{
    public static class Wait
    {
        /// <summary>
        /// Polls the condition until it holds or the time is up; gives its last answer.
        /// </summary>
        public static bool Until(Func<bool> condition, int milliseconds = 10000)
        {
            var stopwatch = Stopwatch.StartNew();
            while (!condition())
            {
                if (stopwatch.ElapsedMilliseconds > milliseconds)
                {
                    return condition();
                }

                Thread.Sleep(20);
            }

            return true;
        }
    }
}
