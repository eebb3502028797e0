/*
 * Writes a comma-separated table with one row per focal point. Each row describes the point by
 * segregation type, phase and classification, then gives one code per individual. A row's form
 * depends on which of the two phases is set, with -1 meaning unset: both set gives two-letter
 * codes built from the mother's and father's values, one set gives that parent's raw value, and
 * neither gives "{--}". The three descriptor helpers use the same case split, so the descriptor
 * columns always match the cell form. Each linkage group builds one HkImputationRule from both
 * parents' rewrite rules and shares it across its rows.
 */
using System.IO;
using System.Text;

namespace HaploblockAggregator.Core
{
    public sealed class CrossPollinationFileCreator
    {
        #region Private variables

        Population _population;
        /// <summary>
        /// When true, a two-parent cell whose mother or father value lies outside the expected
        /// pairs is written as "--" instead of a half-filled code.
        /// </summary>
        bool _omitPartialCodesCrossPollinationOutput;

        #endregion

        #region Constructors

        public CrossPollinationFileCreator(Population population, bool omitPartialCodesCrossPollinationOutput)
        {
            _population = population;
            _omitPartialCodesCrossPollinationOutput = omitPartialCodesCrossPollinationOutput;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Creates or truncates the file; the writer is disposed when the using block ends.
        /// </summary>
        public void Write(string filename)
        {
            using (var sw = new StreamWriter(filename, false))
            {
                Write(sw);
            }
        }

        /// <summary>
        /// Writes the header first and then the body, to a writer the caller keeps ownership of.
        /// </summary>
        public void Write(StreamWriter streamWriter)
        {
            writeOutputHeader(streamWriter);
            writeOutputBody(streamWriter);
        }

        #endregion

        #region Private methods

        private void writeOutputHeader(StreamWriter streamWriter)
        {
            var builder = new StringBuilder();
            // Five fixed columns come before the individual ids, matching the five fields each
            // body row starts with.
            builder.Append("LG,FP,SegrT,Phase,Classif.");
            foreach (var individual in _population.Individuals)
            {
                builder.Append(",");
                builder.Append(individual.Value.IndividualId);
            }
            streamWriter.WriteLine(builder.ToString().TrimEnd());
        }

        private void writeOutputBody(StreamWriter streamWriter)
        {
            foreach (var linkageGroup in _population.LinkageGroups)
            {
                var focalPoints = linkageGroup.FocalPoints;
                var rewriteRuleMother = _population.GetRewriteRuleKK(ParentType.Mother, focalPoints);
                var rewriteRuleFather = _population.GetRewriteRuleKK(ParentType.Father, focalPoints);
                var hkImputationRule = new HkImputationRule(rewriteRuleMother, rewriteRuleFather);

                foreach (var focalPoint in focalPoints)
                {
                    var builder = new StringBuilder();
                    builder.Append(linkageGroup.Name);
                    builder.Append(",");
                    builder.Append(focalPoint.FocalPointId);
                    builder.Append(",");
                    builder.Append(createSegregationTypeString(focalPoint));
                    builder.Append(",");
                    builder.Append(createPhaseString(focalPoint));
                    builder.Append(",");
                    builder.Append(createClassificationString(focalPoint));

                    foreach (var individual in _population.Individuals)
                    {
                        builder.Append(",");
						
                        // -1 marks a parent phase as unset, and the three descriptor helpers test
                        // the phases in this same order.
                        if (focalPoint.PhaseMother != -1 && focalPoint.PhaseFather != -1)
                        {
                            var mother = individual.Value.GetFocalPointDataMother(focalPoint, hkImputationRule);
                            var father = individual.Value.GetFocalPointDataFather(focalPoint, hkImputationRule);
                            builder.Append(getCrossPollinationCode(mother, father));
                        }
                        else
                        {
                            if (focalPoint.PhaseMother != -1)
                            {
                                // With only the mother phased, the raw value is written unchanged,
                                // with no mapping to letters.
                                builder.Append(individual.Value.GetFocalPointDataMother(focalPoint, hkImputationRule).ValueMother);
                            }
                            else
                            {
                                if (focalPoint.PhaseFather != -1)
                                {
                                    builder.Append(individual.Value.GetFocalPointDataFather(focalPoint, hkImputationRule).ValueFather);
                                }
                                else
                                {
                                    builder.Append("{--}");
                                }
                            }
                        }
						
                    }
                    streamWriter.WriteLine(builder.ToString().TrimEnd());
                }
            }
        }

        /// <summary>
        /// Example: mother phase 0 and father phase -1 give "&lt;lmxll&gt;"; both at -1 fall
        /// through to "{--}".
        /// </summary>
        private string createSegregationTypeString(HaploblockDescription focalPoint)
        {
            if (focalPoint.PhaseMother != -1 && focalPoint.PhaseFather != -1)
            {
                return "<abxcd>";
            }
            else
            {
                if (focalPoint.PhaseMother != -1)
                {
                    return "<lmxll>";
                }
                else
                {
                    if (focalPoint.PhaseFather != -1)
                    {
                        return "<nnxnp>";
                    }
                }
            }
            return "{--}";
        }

        private string createPhaseString(HaploblockDescription focalPoint)
        {
            if (focalPoint.PhaseMother != -1 && focalPoint.PhaseFather != -1)
            {
                // Doubled braces are literal braces in string.Format. So phases 0 and 1 give
                // "{01}", mother 1 alone gives "{1-}", and father 0 alone gives "{-0}".
                return string.Format("{{{0}{1}}}", focalPoint.PhaseMother, focalPoint.PhaseFather);
            }
            else
            {
                if (focalPoint.PhaseMother != -1)
                {
                    return string.Format("{{{0}-}}", focalPoint.PhaseMother);
                }
                else
                {
                    if (focalPoint.PhaseFather != -1)
                    {
                        return string.Format("{{-{0}}}", focalPoint.PhaseFather);
                    }
                }
            }
            return "{--}";
        }

        private string createClassificationString(HaploblockDescription focalPoint)
        {
            if (focalPoint.PhaseMother != -1 && focalPoint.PhaseFather != -1)
            {
                // The embedded quotes keep the comma-separated list inside one CSV field.
                return "\"(ac,ad,bc,bd)\"";
            }
            else
            {
                if (focalPoint.PhaseMother != -1)
                {
                    return "\"(ll,lm)\"";
                }
                else
                {
                    if (focalPoint.PhaseFather != -1)
                    {
                        return "\"(nn,np)\"";
                    }
                }
            }
            return "{--}";
        }

        /// <summary>
        /// The first letter comes from the mother: ll gives 'a', lm gives 'b', anything else '-'.
        /// The second comes from the father: nn gives 'c', np gives 'd', anything else '-'.
        /// Example: "lm" and "nn" give "bc". "ll" with an unrecognised father value gives "a-", or
        /// "--" when the omit flag is set.
        /// </summary>
        private string getCrossPollinationCode(HaploblockData mother, HaploblockData father)
        {
            var chars = new char[2];

            if (_omitPartialCodesCrossPollinationOutput)
            {
                // Any mother value other than ll or lm, or any father value other than nn or np,
                // makes the whole code "--".
                if ((mother.ValueMother != "ll" && mother.ValueMother != "lm") || (father.ValueFather != "nn" && father.ValueFather != "np"))
                {
                    chars[0] = '-';
                    chars[1] = '-';
                    return new string(chars);
                }
            }

            if (mother.ValueMother == "ll")
            {
                chars[0] = 'a';
            }
            else
            {
                if (mother.ValueMother == "lm")
                {
                    chars[0] = 'b';
                }
                else
                {
                    chars[0] = '-';
                }
            }

            if (father.ValueFather == "nn")
            {
                chars[1] = 'c';
            }
            else
            {
                if (father.ValueFather == "np")
                {
                    chars[1] = 'd';
                }
                else
                {
                    chars[1] = '-';
                }
            }

            return new string(chars);
        }

        #endregion
    }
}
