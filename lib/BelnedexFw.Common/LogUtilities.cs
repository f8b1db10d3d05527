using System.Diagnostics;
using System.Reflection;

namespace BelnedexFw.Common
{
    /// <summary>
    /// Texts of the start and end lines that the programs write to their logs around a call.
    /// </summary>
    public static class LogUtilities
    {
        /// <summary>"Start Type.Method " + the filled format, for the calling method.</summary>
        public static string GetStartLog(string format, params object[] args)
        {
            return "Start " + CallerName() + " " + StringUtilities.GetMessage(format, args);
        }

        /// <summary>"End Type.Method " + the filled format, for the calling method.</summary>
        public static string GetEndLog(string format, params object[] args)
        {
            return "End " + CallerName() + " " + StringUtilities.GetMessage(format, args);
        }

        private static string CallerName()
        {
            // Frame 0 is this method, 1 is GetStartLog/GetEndLog, 2 their caller.
            MethodBase method = new StackFrame(2, false).GetMethod();
            return method == null ? "" : method.DeclaringType?.Name + "." + method.Name;
        }
    }
}
