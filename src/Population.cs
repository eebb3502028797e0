/*
 * Reads marker CSV files into individuals and linkage groups and looks up kk/hh rewrite rules
 * across individuals. Each file starts with six fixed columns followed by one column per
 * individual. Each data line adds one MarkerValue per individual under its focal point id and
 * records the focal point's phases in its linkage group. Several files can be merged into one
 * instance; individuals and focal points are matched by id, so repeated ids gather markers from
 * all files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using HaploblockAggregator.Core.Utils;
using HaploblockAggregator.Core.Settings;

namespace HaploblockAggregator.Core
{
    public sealed class Population
    {
        private ILogger _logger;
        private Dictionary<string, Individual> _individuals;
        private Dictionary<string, LinkageGroup> _linkageGroups;

        public Population(ILogger logger)
        {
            _logger = logger;
            _individuals = new Dictionary<string, Individual>();
            _linkageGroups = new Dictionary<string, LinkageGroup>();
        }

        public Dictionary<string, Individual> Individuals { get { return _individuals; } }

        public IEnumerable<LinkageGroup> LinkageGroups { get { return _linkageGroups.Select((lg) => lg.Value); } }

        public void MergeDataFromCsvFile(string filename)
        {
            _logger.WriteLog(string.Format("Reading data file {0}", filename));
            string[] linesData = File.ReadAllLines(filename);
            // Splits on commas outside double quotes: the lookahead only accepts a comma followed
            // by an even number of quote characters up to the end of the line. The quotes stay in
            // the fields and are stripped later.
            string[] header = Regex.Split(linesData[0], ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)");

            for (int hh = 0; hh < header.Count(); hh++)
            {
                // Spaces become underscores and quotes are removed; the fixed columns are compared
                // after this cleanup, case-sensitively.
                header[hh] = header[hh].Trim().Replace(" ", "_");
                header[hh] = header[hh].Trim().Replace("\"", "");
            }

            // Accepted names for the six fixed columns by position; the first name is the one
            // shown in errors. Only LG, FP/HB, Name/Marker and Phase are read from data lines.
            List<string[]> columnNameAlternative = new List<string[]> { 
                new string[] { "LG" }, 
                new string[] {"FP", "HB" }, 
                new string[] {"Name", "Marker"}, 
                new string[] {"SegrT", "SegregationType"}, 
                new string[] {"Phase"}, 
                new string[]{ "Classif."}
            };

            for (int ff = 0; ff < columnNameAlternative.Count; ff++)
            {
                if (!columnNameAlternative[ff].Contains(header[ff]))
                {
                    string errorMessage = string.Format("Error: incorrect header format of the data file {0}. The expected header at column {1} should be {2}.", filename, ff, columnNameAlternative[ff].First());
                    _logger.WriteLog(errorMessage);
                    throw new Exception(errorMessage);
                }
            }

            // Counts every individual column, blank names included, since the per-line check below
            // compares against the full column count; blank columns are then ignored.
            int individualCounter = 0;
            for (int cc = columnNameAlternative.Count; cc < header.Count(); cc++)
            {
                individualCounter++;
                string individualId = header[cc];
                if (string.IsNullOrEmpty(individualId))
                {
                    continue;
                }

                if (!_individuals.ContainsKey(individualId))
                {
                    Individual individual = new Individual(_logger);
                    individual.IndividualId = individualId;
                    _individuals.Add(individualId, individual);
                }
            }

            _logger.WriteLog(string.Format("- Found {0} individuals in data file {1}", individualCounter, filename));

            int markerCounter = 0;
            for (int ii = 1; ii < linesData.Count(); ii++)
            {
                string[] columns = Regex.Split(linesData[ii], ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)");

                // Example: six fixed columns plus three individuals need exactly nine fields on
                // every line; a line with eight stops the file with an error.
                if (individualCounter != columns.Count() - columnNameAlternative.Count)
                {
                    string errorMessage = string.Format("Error: number of marker values does not match file header of file {0} at line {1} ", filename, ii + 1);
                    _logger.WriteLog(errorMessage);
                    throw new Exception(errorMessage);
                }

                string linkageGroupName = columns[0].Trim().Replace(" ", "_").Replace("\"", "");
                string focalPointId = columns[1].Trim().Replace(" ", "_").Replace("\"", "");
                string markerId = columns[2].Trim().Replace(" ", "_").Replace("\"", "");
                string phaseString = columns[4].Trim().Replace(" ", "_").Replace("\"", "");

                int phaseFather = phaseFromString(phaseString, ParentType.Father);
                int phaseMother = phaseFromString(phaseString, ParentType.Mother);

                if (!_linkageGroups.ContainsKey(linkageGroupName))
                {
                    _linkageGroups.Add(linkageGroupName, new LinkageGroup { Name = linkageGroupName });
                }

                // The focal point keeps the phases of its first marker; a -1 there is filled by
                // the first later marker whose phase is known.
                HaploblockDescription focalPointDescription = _linkageGroups[linkageGroupName].GetOrAddFocalPoint(focalPointId, phaseFather, phaseMother);

                if (focalPointDescription.PhaseMother == -1)
                {
                    focalPointDescription.PhaseMother = phaseMother;
                }

                if (focalPointDescription.PhaseFather == -1)
                {
                    focalPointDescription.PhaseFather = phaseFather;
                }

                markerCounter++;

                for (int cc = columnNameAlternative.Count; cc < columns.Count(); cc++)
                {
                    string individualId = header[cc];
                    if (string.IsNullOrEmpty(individualId))
                    {
                        continue;
                    }

                    if (_individuals.ContainsKey(individualId))
                    {
                        MarkerValue markerValue;

                        try
                        {
                            // An unknown code makes MarkerValue's lookup throw; the message is
                            // logged and rethrown, so one bad value ends reading this file,
                            // keeping individuals and markers already added.
                            markerValue = new MarkerValue(columns[cc].Trim().Replace("\"", ""), phaseMother, phaseFather);
                        }
                        catch
                        {
                            string warningString = string.Format("- Warning: wrong value {0} for focal point {1} of individual {2} on line {3} in file {4}", columns[cc].Trim(), markerId, header[cc], ii + 1, filename);
                            _logger.WriteLog(warningString);
                            throw new Exception(warningString);
                        }

                        _individuals[individualId].AddMarkerValue(focalPointId, markerValue);
                    }
                }
            }
            _logger.WriteLog(string.Format("- Read {0} markers from population", markerCounter));
        }

        /// <summary>
        /// Mother phase comes from the second character and father phase from the third; '0' or '1'
        /// gives that number, any other character -1. Characters '1' and '-' at those positions
        /// give mother 1 and father -1.
        /// </summary>
        private static int phaseFromString(string phaseString, ParentType parent)
        {
            if (parent == ParentType.Mother)
            {
                if (phaseString.ElementAt(1) == '0')
                {
                    return 0;
                }
                else if (phaseString.ElementAt(1) == '1')
                {
                    return 1;
                }
            }
            else
            {
                if (phaseString.ElementAt(2) == '0')
                {
                    return 0;
                }
                else if (phaseString.ElementAt(2) == '1')
                {
                    return 1;
                }
            }
            return -1;
        }

        /// <summary>
        /// Scans focal points in the given order and, for each, individuals in dictionary order,
        /// returning the first rule FindRewriteRuleKK finds. The inner break only leaves the
        /// individual loop, so the outer check ends the scan. Returns null when no individual has a
        /// usable marker pair at any of these focal points.
        /// </summary>
        public Dictionary<string, string> GetRewriteRuleKK(ParentType parentType, IEnumerable<HaploblockDescription> focalPoints)
        {
            Dictionary<string, string> rewriteRuleKK = null;
            foreach (HaploblockDescription focalPoint in focalPoints)
            {
                foreach (KeyValuePair<string, Individual> individual in Individuals)
                {
                    rewriteRuleKK = individual.Value.FindRewriteRuleKK(focalPoint.FocalPointId, parentType);
                    if (rewriteRuleKK != null)
                    {
                        break;
                    }
                }

                if (rewriteRuleKK != null)
                {
                    break;
                }
            }
            return rewriteRuleKK;
        }
    }
}
