using System;
using System.Diagnostics;

namespace BelnedexFw.Common
{
    /// <summary>
    /// Exception handling shared by the programs.
    /// </summary>
    public static class ExceptionUtilities
    {
        /// <summary>Writes the exception to the trace listeners (the debug output and the log).</summary>
        public static void DebugException(Exception ex)
        {
            Trace.WriteLine(ex.ToString());
        }

        /// <summary>Runs the action; an exception from it is written out and not passed on.</summary>
        public static void Try(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                DebugException(ex);
            }
        }
    }
}
