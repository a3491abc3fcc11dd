// Stand-in for the TraceTool logging library, which no registry serves: the three trace levels
// the program uses, written to System.Diagnostics.Trace.
using System;
using System.Diagnostics;

namespace TraceTool
{
    public static class TTrace
    {
        public static TraceNode Debug { get; } = new TraceNode("Debug");
        public static TraceNode Error { get; } = new TraceNode("Error");
        public static TraceNode Warning { get; } = new TraceNode("Warning");
    }

    /// <summary>One trace level. Calls come from any thread and never throw.</summary>
    public class TraceNode
    {
        private readonly string level;

        public TraceNode(string level)
        {
            this.level = level;
        }

        public void Send(string leftMsg)
        {
            Write(leftMsg, null);
        }

        /// <summary>Left and right texts side by side; neither is a format string.</summary>
        public void Send(string leftMsg, string rightMsg)
        {
            Write(leftMsg, rightMsg);
        }

        public void SendXml(string leftMsg, string xml)
        {
            Write(leftMsg, xml);
        }

        private void Write(string left, string right)
        {
            try
            {
                Trace.WriteLine(right == null ? left : left + " " + right, level);
            }
            catch (Exception)
            {
            }
        }
    }
}
