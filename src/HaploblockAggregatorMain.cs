/*
 * Runs one aggregation job: every existing listed CSV file is merged into a single Population,
 * then a fixed series of output files is written into the output folder. Log messages go to an
 * AggregateLogger holding the caller's logger and a file logger. The file logger is reset at the
 * start of each run and written to Log.txt when the run ends, whether it succeeded or failed.
 * Reading must finish before writing, since each file creator receives the completed population.
 */
using System;
using System.IO;
using HaploblockAggregator.Core.Utils;
using HaploblockAggregator.Core.Settings;

namespace HaploblockAggregator.Core
{
    public sealed class HaploblockAggregatorMain
    {
        private AggregateLogger _log;
        private FileLogger _fileLogger;

        public HaploblockAggregatorMain(ILogger logger)
        {
            // The caller's logger and the file logger are both added to one aggregate, which is
            // the only logger the rest of this class writes messages to.
            _log = new AggregateLogger();
            _log.Add(logger);

            _fileLogger = new FileLogger();
            _log.Add(_fileLogger);
        }

        public void Go(HaploblockAggregatorSettings settings)
        {
            try
            {
                // Reset runs before any message of this run is logged, so anything it clears comes
                // from an earlier Go call on this instance.
                _fileLogger.Reset();

                _log.WriteLog("Reading focal points data!");
                Population population = readDataFiles(settings.DataFiles);
                writeOutputFiles(population, settings);
                _log.WriteLog("Done!");
            }
            catch (Exception exc)
            {
                _log.WriteLog("Errors occured while generating the output files!");
                _log.WriteLog("Errors message: " + exc.Message);
                // The error is logged and rethrown unchanged, so the caller still sees the failure
                // and the finally block still writes the log.
                throw;
            }
            finally
            {
                // Runs on success and on failure. With no output folder, the case in which
                // writeOutputFiles throws, the empty string makes the path plain Log.txt, relative
                // to the current directory.
                string logFileName = Path.Combine(settings.OutputFolder ?? string.Empty, "Log.txt");
                _fileLogger.WriteToFile(logFileName);
            }
        }

        private Population readDataFiles(System.Collections.Generic.List<string> dataFiles)
        {
            // One population collects all files; a later file naming an individual already read
            // adds markers to that same individual.
            Population population = new Population(_log);
            // Read input files
            if (dataFiles.Count > 0)
            {
                foreach (string dataFileName in dataFiles)
                {
                    // Missing paths are skipped without a message; only an empty list is an error,
                    // so a list of only missing files yields an empty population.
                    if (File.Exists(dataFileName))
                        population.MergeDataFromCsvFile(dataFileName);
                }
            }
            else
            {
                throw new Exception("Error: No data files specified!");
            }
            return population;
        }

        /// <summary>
        /// Needs a non-empty OutputFolder and writes files in a fixed order; an exception from any
        /// creator stops the remaining files, and Go logs and rethrows it.
        /// </summary>
        public void writeOutputFiles(Population population, HaploblockAggregatorSettings settings)
        {
            if (string.IsNullOrEmpty(settings.OutputFolder))
            {
                throw new Exception("Error: output directory not specified!");
            }

            string resultsFile = Path.Combine(settings.OutputFolder, "HapAgg.xml");
            // The settings of the run are saved as HapAgg.xml before any result file.
            SettingsWriterCreator.ToXmlFile(settings, resultsFile);

            // One creator serves both parents; the ParentType argument selects the side each file
            // covers.
            PerParentFileCreator perParentFileCreator = new PerParentFileCreator(population);

            string codesMotherFile = Path.Combine(settings.OutputFolder, "CodesMother.csv");
            _log.WriteLog(string.Format("Writing to output file {0}", codesMotherFile));
            perParentFileCreator.Write(codesMotherFile, ParentType.Mother);

            string codesFatherFile = Path.Combine(settings.OutputFolder, "CodesFather.csv");
            _log.WriteLog(string.Format("Writing to output file {0}", codesFatherFile));
            perParentFileCreator.Write(codesFatherFile, ParentType.Father);

            BackCrossFileCreator backCrossFileCreator = new BackCrossFileCreator(population);
            string codesBCMotherFile = Path.Combine(settings.OutputFolder, "CodesBackCrossMother.csv");
            _log.WriteLog(string.Format("Writing to output file {0}", codesBCMotherFile));
            backCrossFileCreator.Write(codesBCMotherFile, ParentType.Mother);

            string codesBCFatherFile = Path.Combine(settings.OutputFolder, "CodesBackCrossFather.csv");
            _log.WriteLog(string.Format("Writing to output file {0}", codesBCFatherFile));
            backCrossFileCreator.Write(codesBCFatherFile, ParentType.Father);

            IntegratedBackCrossFileCreator integratedBackCrossFileCreator = new IntegratedBackCrossFileCreator(population);
            string codesBCCombined = Path.Combine(settings.OutputFolder, "CodesBackCrossCombined.csv");
            _log.WriteLog(string.Format("Writing to output file {0}", codesBCCombined));
            integratedBackCrossFileCreator.Write(codesBCCombined);

            // Only generate this file if there is one data file
            if (settings.DataFiles.Count == 1)
            {
                // The test counts the listed paths, not the files actually read, so two entries of
                // which one is missing still skip this file.
                CrossPollinationFileCreator crossPollinationFileCreator = new CrossPollinationFileCreator(population, settings.OmitPartialCodesCrossPollinationOutput);
                string codesCPFile = Path.Combine(settings.OutputFolder, "CodesCrossPollination.csv");
                _log.WriteLog(string.Format("Writing to output file {0}", codesCPFile));
                crossPollinationFileCreator.Write(codesCPFile);
            }

            ConflictsFileCreator conflictsFileCreator = new ConflictsFileCreator(population);
            string conflictsFile = Path.Combine(settings.OutputFolder, "Conflicts.csv");
            _log.WriteLog(string.Format("Writing to output file {0}", conflictsFile));
            conflictsFileCreator.Write(conflictsFile);
        }
    }
}
