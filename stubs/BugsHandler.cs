// Stand-in for the host's error log: writes what it is given to standard error, with its source.
using System;

namespace CyreZo
{
    public enum LogInfoLevel { WARNING }

    public class BugsHandler
    {
        private static readonly BugsHandler instance = new BugsHandler();

        public static BugsHandler Instance
        {
            get { return instance; }
        }

        public void Log(Exception ex, string source)
        {
            Console.Error.WriteLine("ERROR [" + source + "] " + ex);
        }

        public void Log(Exception ex, bool showToUser)
        {
            Log(ex, "host");
        }

        public void Log(LogInfoLevel level, string message, string source)
        {
            Console.Error.WriteLine(level + " [" + source + "] " + message);
        }
    }
}
