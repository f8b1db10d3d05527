using System.Diagnostics;

namespace Seacd.Tests.Seacd.Start
{
    /// <summary>
    /// The messages the program shows while a test runs: under Mono the message box stand-in writes
    /// "caption: text" to the trace. Add it to Trace.Listeners and remove it after.
    /// </summary>
    internal sealed class TraceMessages : TraceListener
    {
        public string Text = "";

        public override void Write(string message) => Text += message;

        public override void WriteLine(string message) => Text += message + "\n";
    }
}
