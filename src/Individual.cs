/*
 * Stores one individual's marker values grouped by focal point and turns them into a single mother
 * score and a single father score per focal point. Each marker carries its own phases; a marker
 * whose phase differs from the focal point's is flipped through the not-in-phase table, which
 * swaps ll/lm, nn/np and hh/kk. hh and kk are made concrete by an HkImputationRule, whose maps
 * FindRewriteRuleKK derives from a marker pair. An hk value for one parent is resolved from the
 * consensus of the other parent's values. Disagreeing concrete values make a score missing and set
 * its conflict flag.
 */
using System.Collections.Generic;
using System.Linq;
using HaploblockAggregator.Core.Utils;

namespace HaploblockAggregator.Core
{
    public sealed class Individual
    {
        /// <summary>
        /// Flips a code to the opposite phase; hk and -- carry no phase and map to themselves. A
        /// code not listed here throws KeyNotFoundException when flipped.
        /// </summary>
        private static Dictionary<string, string> _rewriteRulesNotInPhase =
            new Dictionary<string, string>
            {  { "ll", "lm" }, { "lm", "ll" }, { "nn", "np" },
              { "np", "nn" }, { "--", "--" }, { "hk", "hk" },
              { "kk", "hh" }, { "hh", "kk" } 
            };

        /// <summary>
        /// Each of these four maps sends kk and hh to opposite concrete codes, so hh and kk stay
        /// distinguishable after rewriting.
        /// </summary>
        private static Dictionary<string, string> _rewriteKKtoLL =
            new Dictionary<string, string> { { "kk", "ll" }, { "hh", "lm" } };

        private static Dictionary<string, string> _rewriteKKtoLM =
            new Dictionary<string, string> { { "kk", "lm" }, { "hh", "ll" } };

        private static Dictionary<string, string> _rewriteKKtoNN =
            new Dictionary<string, string> { { "kk", "nn" }, { "hh", "np" } };

        private static Dictionary<string, string> _rewriteKKtoNP =
            new Dictionary<string, string> { { "kk", "np" }, { "hh", "nn" } };

        private ILogger _log;

        /// <summary>
        /// Key is the focal point id; each list keeps all markers of that focal point in the order
        /// added, across all merged files.
        /// </summary>
        private Dictionary<string, List<MarkerValue>> _focalPointValues;

        public Individual(ILogger log)
        {
            _log = log;
            _focalPointValues = new Dictionary<string, List<MarkerValue>>();
        }

        public string IndividualId { get; set; }

        public Dictionary<string, List<MarkerValue>> FocalPointValues
        {
            get { return _focalPointValues; }
            set { _focalPointValues = value; }
        }

        /// <summary>
        /// The list is created on first use, so a focal point id is only present once it has at
        /// least one marker.
        /// </summary>
        public void AddMarkerValue(string focalPointId, MarkerValue focalPointData)
        {
            if (!_focalPointValues.ContainsKey(focalPointId))
            {
                _focalPointValues.Add(focalPointId, new List<MarkerValue>());
            }

            _focalPointValues[focalPointId].Add(focalPointData);
        }

        /// <summary>
        /// Uses only the first marker whose mother value is ll or lm and the first whose mother
        /// value is hh or kk (for the father, nn/np and hh/kk); later markers are not consulted.
        /// Returns null when the focal point is absent or either marker is not found.
        /// </summary>
        public Dictionary<string, string> FindRewriteRuleKK(string focalPointId, ParentType parentType)
        {
            if (FocalPointValues.ContainsKey(focalPointId))
            {
                List<MarkerValue> datapoints = FocalPointValues[focalPointId];
                if (parentType == ParentType.Mother)
                {
                    MarkerValue llDataPoint = datapoints.FirstOrDefault((d) => d.ValueMother == "ll" || d.ValueMother == "lm");
                    MarkerValue kkDataPoint = datapoints.FirstOrDefault((d) => d.ValueMother == "hh" || d.ValueMother == "kk");
                    if (llDataPoint == null || kkDataPoint == null) {
                        return null;
                    }

                    // Same phase keeps the pairing as seen: ll beside kk gives kk→ll, lm beside kk
                    // gives kk→lm. Beside hh the choice inverts, since hh is the opposite of kk:
                    // ll and hh both at phase 0 give KKtoLM, so hh becomes ll.
                    if (llDataPoint.PhaseMother == kkDataPoint.PhaseMother)
                    {
                        if (llDataPoint.ValueMother == "ll" && kkDataPoint.ValueMother == "kk")
                        {
                            return _rewriteKKtoLL;
                        }
                        else if (llDataPoint.ValueMother == "lm" && kkDataPoint.ValueMother == "kk")
                        {
                            return _rewriteKKtoLM;
                        }
                        else if (llDataPoint.ValueMother == "ll" && kkDataPoint.ValueMother == "hh")
                        {
                            return _rewriteKKtoLM;
                        }
                        else if (llDataPoint.ValueMother == "lm" && kkDataPoint.ValueMother == "hh")
                        {
                            return _rewriteKKtoLL;
                        }
                    }
                    else
                    {
                        // Opposite phases invert each same-phase choice: ll at phase 0 with kk at
                        // phase 1 gives KKtoLM, so kk becomes lm at phase 1, which flips to ll at
                        // phase 0 and matches the ll marker.
                        if (llDataPoint.ValueMother == "ll" && kkDataPoint.ValueMother == "kk")
                        {
                            return _rewriteKKtoLM;
                        }
                        else if (llDataPoint.ValueMother == "lm" && kkDataPoint.ValueMother == "kk")
                        {
                            return _rewriteKKtoLL;
                        }
                        else if (llDataPoint.ValueMother == "ll" && kkDataPoint.ValueMother == "hh")
                        {
                            return _rewriteKKtoLL;
                        }
                        else if (llDataPoint.ValueMother == "lm" && kkDataPoint.ValueMother == "hh")
                        {
                            return _rewriteKKtoLM;
                        }
                    }

                }
                else
                {
                    MarkerValue nnDataPoint = datapoints.FirstOrDefault((d) => d.ValueFather == "nn" || d.ValueFather == "np");
                    MarkerValue kkDataPoint = datapoints.FirstOrDefault((d) => d.ValueFather == "hh" || d.ValueFather == "kk");
                    if (nnDataPoint == null || kkDataPoint == null)
                    {
                        return null;
                    }

                    // The father side uses the same four-case table with nn and np in place of ll
                    // and lm.
                    if (nnDataPoint.PhaseFather == kkDataPoint.PhaseFather)
                    {
                        if (nnDataPoint.ValueFather == "nn" && kkDataPoint.ValueFather == "kk")
                        {
                            return _rewriteKKtoNN;
                        }
                        else if (nnDataPoint.ValueFather == "np" && kkDataPoint.ValueFather == "kk")
                        {
                            return _rewriteKKtoNP;
                        }
                        else if (nnDataPoint.ValueFather == "nn" && kkDataPoint.ValueFather == "hh")
                        {
                            return _rewriteKKtoNP;
                        }
                        else if (nnDataPoint.ValueFather == "np" && kkDataPoint.ValueFather == "hh")
                        {
                            return _rewriteKKtoNN;
                        }
                    }
                    else
                    {
                        if (nnDataPoint.ValueFather == "nn" && kkDataPoint.ValueFather == "kk")
                        {
                            return _rewriteKKtoNP;
                        }
                        else if (nnDataPoint.ValueFather == "np" && kkDataPoint.ValueFather == "kk")
                        {
                            return _rewriteKKtoNN;
                        }
                        else if (nnDataPoint.ValueFather == "nn" && kkDataPoint.ValueFather == "hh")
                        {
                            return _rewriteKKtoNN;
                        }
                        else if (nnDataPoint.ValueFather == "np" && kkDataPoint.ValueFather == "hh")
                        {
                            return _rewriteKKtoNP;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Mother consensus over all given markers at the given phase. hh/kk are imputed, then
        /// flipped when the marker's phase differs. Only ll and lm vote; hk, -- and unresolved
        /// hh/kk are ignored. The first vote sets the result, a different vote returns -- with
        /// IsConflictMother set, and no votes leaves --. Example: phase 0, markers ll at phase 0
        /// and lm at phase 1 give ll, since lm flips to ll.
        /// </summary>
        public HaploblockData GetConsensusScoreMother(List<MarkerValue> datapoints, int phase, HkImputationRule hkImputationRule)
        {
            string result = "--";
            foreach (MarkerValue datapoint in datapoints)
            {
                string valueMarker = datapoint.ValueMother;
                if (valueMarker == "hh" || valueMarker == "kk")
                {
                    valueMarker = hkImputationRule.ImputeHhKkMother(valueMarker);
                }

                if (datapoint.PhaseMother != phase)
                {
                    valueMarker = _rewriteRulesNotInPhase[valueMarker];
                }

                if (valueMarker == "ll" || valueMarker == "lm")
                {
                    if (result == "--")
                    {
                        result = valueMarker;
                    }
                    else if (valueMarker != result)
                    {
                        return new HaploblockData { PhaseMother = phase, ValueMother = "--", IsConflictMother = true };
                    }
                }
            }

            return new HaploblockData { PhaseMother = phase, ValueMother = result };
        }

        /// <summary>
        /// Father counterpart of GetConsensusScoreMother, with nn and np as the only votes.
        /// </summary>
        public HaploblockData GetConcensusScoreFather(List<MarkerValue> datapoints, int phase, HkImputationRule hkImputationRule)
        {
            string result = "--";
            foreach (MarkerValue datapoint in datapoints)
            {
                string valueMarker = datapoint.ValueFather;

                // Here the flip comes before imputation; as every rule maps hh and kk to opposite
                // codes the outcome is the same. With rule kk→nn, hh at phase 1 scored at phase 0
                // flips to kk and imputes to nn, just as imputing first gives np, which flips to
                // nn.
                if (datapoint.PhaseFather != phase)
                {
                    valueMarker = _rewriteRulesNotInPhase[valueMarker];
                }

                if (valueMarker == "hh" || valueMarker == "kk")
                {
                    valueMarker = hkImputationRule.ImputeHhKkFather(valueMarker);
                }

                if (valueMarker == "nn" || valueMarker == "np")
                {
                    if (result == "--")
                    {
                        result = valueMarker;
                    }
                    else if (valueMarker != result)
                    {
                        return new HaploblockData { PhaseFather = phase, ValueFather = "--", IsConflictFather = true };
                    }
                }
            }

            if (result == "hk")
            {
                result = "--";
            }

            return new HaploblockData { PhaseFather = phase, ValueFather = result };
        }

        /// <summary>
        /// Combines all of this individual's markers at one focal point into the mother score at
        /// the focal point's mother phase. Missing markers are skipped and hh/kk are imputed. An hk
        /// marker is resolved through the father's consensus when that consensus is known. Each
        /// value is then flipped to the focal point phase and merged. A conflict in the father's
        /// consensus, or between two concrete mother values, logs a warning and returns -- with
        /// IsConflictMother set.
        /// </summary>
        public HaploblockData GetFocalPointDataMother(HaploblockDescription focalPoint, HkImputationRule hkImputationRule)
        {
            HaploblockData focalPointData = new HaploblockData { ValueMother = "--", PhaseMother = focalPoint.PhaseMother };
            if (FocalPointValues.ContainsKey(focalPoint.FocalPointId))
            {
                List<MarkerValue> datapoints = FocalPointValues[focalPoint.FocalPointId];
                foreach (MarkerValue datapoint in datapoints)
                {
                    string valueMarker = datapoint.ValueMother;

                    if (valueMarker == "--")
                    {
                        continue;
                    }

                    if (valueMarker == "hh" || valueMarker == "kk")
                    {
                        valueMarker = hkImputationRule.ImputeHhKkMother(valueMarker);
                    }

                    if (valueMarker == "hk")
                    {
                        // The father consensus is taken over the same markers at the focal point's
                        // father phase, and is recomputed for each hk marker.
                        HaploblockData consensus = GetConcensusScoreFather(datapoints, focalPoint.PhaseFather, hkImputationRule);
                        if (consensus.IsConflictFather)
                        {
                            string warningString = string.Format("- Warning: the values for focal point {0} for individual {1} are conflicting. Cannot determine hk because of conflict in parent.", focalPoint.FocalPointId, IndividualId);
                            _log.WriteLog(warningString);
                            focalPointData.IsConflictMother = true;
                            focalPointData.ValueMother = "--";
                            return focalPointData;
                        }

                        if (consensus.ValueFather != "--")
                        {
                            string valueFather = consensus.ValueFather;
                            // The consensus is at the focal point's father phase; when this
                            // marker's father phase differs it is flipped into the marker's phase
                            // before the cross map applies, and the resulting mother code is then
                            // treated like any other value of this marker.
                            if (datapoint.PhaseFather != consensus.PhaseFather)
                            {
                                valueFather = _rewriteRulesNotInPhase[valueFather];
                            }
                            valueMarker = hkImputationRule.ImputeHkMother(valueFather);
                        }
                    }

                    if (datapoint.PhaseMother != focalPointData.PhaseMother)
                    {
                        valueMarker = _rewriteRulesNotInPhase[valueMarker];
                    }

                    // hk behaves like missing: it is replaced by the next value and never
                    // conflicts. Values hk, ll, ll give ll, while ll followed by lm is a conflict.
                    if (focalPointData.ValueMother == "--")
                    {
                        focalPointData.ValueMother = valueMarker;
                    }
                    else if (focalPointData.ValueMother == "hk")
                    {
                        focalPointData.ValueMother = valueMarker;
                    }
                    else if (valueMarker != "hk" && valueMarker != focalPointData.ValueMother)
                    {
                        string warningString = string.Format("- Warning: the values for focal point {0} for individual {1} are conflicting. Conflicting values are {2} and {3}. The values are set to missing.", focalPoint.FocalPointId, IndividualId, focalPointData.ValueMother, valueMarker);
                        _log.WriteLog(warningString);
                        focalPointData.IsConflictMother = true;
                        focalPointData.ValueMother = "--";
                        return focalPointData;
                    }
                }
            }

            // A leftover hk means no marker could be resolved to a concrete code, so the score is
            // reported as missing.
            if (focalPointData.ValueMother == "hk")
            {
                focalPointData.ValueMother = "--";
            }

            return focalPointData;
        }

        /// <summary>
        /// Father counterpart of GetFocalPointDataMother: hk father markers are resolved from the
        /// mother consensus at the focal point's mother phase, and merging and conflicts follow the
        /// same rules with nn and np as concrete values.
        /// </summary>
        public HaploblockData GetFocalPointDataFather(HaploblockDescription focalPoint, HkImputationRule hkImputationRule)
        {
            HaploblockData focalPointData = new HaploblockData { PhaseFather = focalPoint.PhaseFather, ValueFather = "--" };
            if (FocalPointValues.ContainsKey(focalPoint.FocalPointId))
            {
                List<MarkerValue> datapoints = FocalPointValues[focalPoint.FocalPointId];
                foreach (MarkerValue datapoint in datapoints)
                {

                    string valueMarker = datapoint.ValueFather;

                    if (valueMarker == "--")
                    {
                        continue;
                    }

                    if (valueMarker == "hh" || valueMarker == "kk")
                    {
                        valueMarker = hkImputationRule.ImputeHhKkFather(valueMarker);
                    }

                    if (valueMarker == "hk")
                    {
                        HaploblockData consensus = GetConsensusScoreMother(datapoints, focalPoint.PhaseMother, hkImputationRule);
                        if (consensus.IsConflictMother)
                        {
                            string warningString = string.Format("- Warning: the values for focal point {0} for individual {1} are conflicting. Cannot determine hk because of conflict in parent.", focalPoint.FocalPointId, IndividualId);
                            _log.WriteLog(warningString);
                            focalPointData.ValueFather = "--";
                            focalPointData.IsConflictFather = true;
                            return focalPointData;
                        }

                        if (consensus.ValueMother != "--")
                        {
                            string valueMother = consensus.ValueMother;
                            if (datapoint.PhaseMother != consensus.PhaseMother)
                            {
                                valueMother = _rewriteRulesNotInPhase[valueMother];
                            }
                            valueMarker = hkImputationRule.ImputeHkFather(valueMother);
                        }
                    }

                    if (datapoint.PhaseFather != focalPointData.PhaseFather)
                    {
                        valueMarker = _rewriteRulesNotInPhase[valueMarker];
                    }

                    if (focalPointData.ValueFather == "--")
                    {
                        focalPointData.ValueFather = valueMarker;
                    }
                    else if (focalPointData.ValueFather == "hk")
                    {
                        focalPointData.ValueFather = valueMarker;
                    }
                    else if (valueMarker != "hk" && valueMarker != focalPointData.ValueFather)
                    {
                        string warningString = string.Format("- Warning: the values for focal point {0} for individual {1} are conflicting. Conflicting values are {2} and {3}. The values are set to missing.", focalPoint.FocalPointId, IndividualId, focalPointData.ValueFather, valueMarker);
                        _log.WriteLog(warningString);
                        focalPointData.ValueFather = "--";
                        focalPointData.IsConflictFather = true;
                        return focalPointData;
                    }
                }
            }

            if (focalPointData.ValueFather == "hk")
            {
                focalPointData.ValueFather = "--";
            }

            return focalPointData;
        }
    }
}
