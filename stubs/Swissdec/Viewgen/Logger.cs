// Stands in for the Logger of the Swissdec Viewgen renderer: appends report messages to a log file.
using System;
using System.IO;

namespace Swissdec.Elm.Viewgen.Shared
{
    public class Logger
    {
        private readonly string logFile;

        public Logger(string logFile, LogLevel level)
        {
            this.logFile = logFile;
        }

        internal void Info(string message)
        {
            File.AppendAllText(logFile, string.Format("{0:s} Info {1}{2}", DateTime.Now, message, Environment.NewLine));
        }
    }
}
