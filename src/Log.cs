using System;

namespace Handelabra
{
    /// <summary>
    /// Writes engine messages to standard error, one line each, prefixed with their level.
    /// </summary>
    public static class Log
    {
        public static void Debug(string message)
        {
            Console.Error.WriteLine("Debug: " + message);
        }

        public static void Warning(string message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void Error(string message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }
}
