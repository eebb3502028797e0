/*
 * Writes each log message as one line on the console.
 */
using System;

namespace HaploblockAggregator.Core.Utils
{
    public sealed class ConsoleLogger : ILogger
    {
        public void WriteLog(string message)
        {
            Console.WriteLine(message);
        }
    }
}
