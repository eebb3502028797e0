/*
 * Keeps log messages in memory, one line each, to be read back with GetLogContents until Reset
 * clears them.
 */
using System.Text;

namespace HaploblockAggregator.Core.Utils
{
    public sealed class StringLogger : ILogger
    {
        /// <summary>
        /// Static, so every instance shares this same buffer.
        /// </summary>
        private static StringBuilder _stringBuilder;

        public StringLogger()
        {
            _stringBuilder = new StringBuilder();
        }

        public void WriteLog(string message)
        {
            _stringBuilder.AppendLine(message);
        }

        public string GetLogContents()
        {
            return _stringBuilder.ToString();
        }

        public void Reset()
        {
            _stringBuilder.Clear();
        }
    }
}
