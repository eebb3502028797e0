/*
 * Passes each log message to every added logger in the order they were added; with none added,
 * messages go nowhere.
 */
using System.Collections.Generic;

namespace HaploblockAggregator.Core.Utils
{
    public sealed class AggregateLogger : ILogger
    {
        List<ILogger> _loggers = new List<ILogger>();

        public void Add(ILogger logger)
        {
            _loggers.Add(logger);
        }


        public void WriteLog(string message)
        {
            // A logger added twice receives each message twice.
            foreach(var logger in _loggers){
                logger.WriteLog(message);            
            }
        }
    }
}
