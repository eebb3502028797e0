/*
 * The single-method log sink that the console, file, string and aggregate loggers implement.
 */
namespace HaploblockAggregator.Core.Utils
{
    public interface ILogger
    {
        void WriteLog(string message);
    }
}
