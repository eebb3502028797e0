using System;
using System.Collections.Generic;
using System.IO;
using HaploblockAggregator.Core;
using HaploblockAggregator.Core.Settings;
using HaploblockAggregator.Core.Utils;
using Xunit;

// FileLogger and StringLogger keep their buffers in static fields.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HaploblockAggregator.Tests
{
    /// <summary>
    /// Writes small data files into a new temporary folder and runs HaploblockAggregatorMain.Go on them.
    /// </summary>
    internal static class Runs
    {
        #region Public methods

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "hapagg-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Writes a data file with the given individual ids and rows "LG,HB,Marker,Phase,codes...".
        /// </summary>
        public static string WriteData(string folder, string name, string ids, params string[] rows)
        {
            var lines = new List<string> { "LG,HB,Marker,SegrT,Phase,Classif.," + ids };
            foreach (string row in rows)
            {
                string[] fields = row.Split(',', 4);
                lines.Add(string.Join(",", fields[0], fields[1], fields[2], "<x>", fields[3].Insert(fields[3].IndexOf(','), ",x")));
            }
            string path = Path.Combine(folder, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>
        /// Runs Go on one data file and returns the output folder.
        /// </summary>
        public static string Go(string ids, bool omitPartialCodes, params string[] rows)
        {
            string folder = NewFolder();
            var settings = new HaploblockAggregatorSettings { OutputFolder = folder, OmitPartialCodesCrossPollinationOutput = omitPartialCodes };
            settings.DataFiles.Add(WriteData(folder, "data.csv", ids, rows));
            new HaploblockAggregatorMain(new StringLogger()).Go(settings);
            return folder;
        }

        public static string[] Lines(string folder, string file)
        {
            return File.ReadAllLines(Path.Combine(folder, file));
        }

        #endregion
    }
}
