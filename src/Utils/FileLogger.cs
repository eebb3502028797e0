/*
 * Collects log messages in memory and writes them to a file only when WriteToFile is called. With
 * no file name given, it writes log.txt in the application's base directory. The file is
 * overwritten, the buffer is kept, and any error while writing is swallowed.
 */
using System;
using System.IO;
using System.Text;

namespace HaploblockAggregator.Core.Utils
{
    public sealed class FileLogger : ILogger
    {
        #region Private variables

        /// <summary>
        /// These are static, so every instance shares them, and each constructor call sets them
        /// anew.
        /// </summary>
        private static string _baseDir;
		private static string _logFilename;
        private static StringBuilder _stringBuilder;

        #endregion

        #region Constructors

        static FileLogger()
        {
        }

        public FileLogger()
        {
            // RelativeSearchPath may be null, which then adds nothing to the base directory.
            _baseDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppDomain.CurrentDomain.RelativeSearchPath ?? string.Empty);
            _logFilename = "log.txt";
            _stringBuilder = new StringBuilder();
        }

        #endregion

        #region Public Methods

        public void WriteLog(string message)
        {
            try
            {
                _stringBuilder.AppendLine(message);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A null or empty name selects the default path. Writing does not clear the buffer; call
        /// Reset to start a new log.
        /// </summary>
        public void WriteToFile(string logFilename = null)
        {
            try
            {
                using (var sw = new StreamWriter(!string.IsNullOrEmpty(logFilename) ? logFilename : Path.Combine(_baseDir, _logFilename), false))
                {
                    sw.Write(_stringBuilder.ToString());
                    sw.Close();
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Returns everything logged since the last Reset or construction.
        /// </summary>
        public string GetLogContents()
        {
            return _stringBuilder.ToString();
        }

        public void Reset()
        {
            _stringBuilder.Clear();
        }

        #endregion
    }
}
