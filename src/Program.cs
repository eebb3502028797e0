using System;
using HaploblockAggregator.Core;
using HaploblockAggregator.Core.Readers;
using HaploblockAggregator.Core.Utils;

namespace HaploblockAggregator
{
    /// <summary>
    /// Console start: reads the settings file named on the command line and runs the aggregation.
    /// </summary>
    public static class Program
    {
        #region Public methods

        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Usage: HaploblockAggregator <settings.xml>");
                return 1;
            }

            var settings = SettingsFileReader.FromXmlFile(args[0]);
            try
            {
                new HaploblockAggregatorMain(new ConsoleLogger()).Go(settings);
                return 0;
            }
            catch (Exception)
            {
                // Go has already written the error to the console and to Log.txt.
                return 1;
            }
        }

        #endregion
    }
}
