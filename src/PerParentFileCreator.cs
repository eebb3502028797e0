/*
 * Writes a comma-separated table of one parent's raw values, with one row per focal point of every
 * linkage group and one column per individual. Each row starts with fixed segregation type and
 * classification text for the chosen parent, plus that parent's phase, or "{--}" when the phase is
 * -1. Write(string, ...) creates or overwrites the file and calls Write(StreamWriter, ...), which
 * writes the header and then the body. One HkImputationRule per linkage group, built from both
 * parents' rewrite rules, feeds every value lookup in that group.
 */
using System.IO;
using System.Text;

namespace HaploblockAggregator.Core
{
    public sealed class PerParentFileCreator
    {
        #region Private variables

        Population _population;

        #endregion

        #region Constructors

        public PerParentFileCreator(Population population)
        {
            _population = population;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// The file is truncated if it exists, and the writer is disposed when the using block
        /// ends.
        /// </summary>
        public void Write(string filename, ParentType parentType)
        {
            using (var sw = new StreamWriter(filename, false))
            {
                Write(sw, parentType);
            }
        }

        /// <summary>
        /// The caller keeps ownership of the writer; it is not disposed here.
        /// </summary>
        public void Write(StreamWriter streamWriter, ParentType parentType)
        {
            writeOutputHeader(streamWriter);
            writeOutputBody(streamWriter, parentType);
        }

        #endregion

        #region Private methods

        private void writeOutputHeader(StreamWriter streamWriter)
        {
            var builder = new StringBuilder();
            builder.Append("LG,FP,SegrT,Phase,Classif.");
            foreach (var individual in _population.Individuals)
            {
                builder.Append(",");
                builder.Append(individual.Value.IndividualId);
            }
            streamWriter.WriteLine(builder.ToString().TrimEnd());
        }

        private void writeOutputBody(StreamWriter streamWriter, ParentType parentType)
        {
            foreach (var linkageGroup in _population.LinkageGroups)
            {
                var focalPoints = linkageGroup.FocalPoints;
                // Both parents' rules are needed to build the imputation rule, even though only
                // one parent's values are written.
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

                    // The descriptor columns are written even when the chosen parent's phase is
                    // -1, and the value cells still follow.
                    if (parentType == ParentType.Mother)
                    {
                        builder.Append("<lmxll>,");
                        if (focalPoint.PhaseMother != -1)
                        {
                            // The format string carries the trailing comma, so phase 1 gives
                            // "{1-}," and the classification follows directly. The father branch
                            // gives, for example, "{-0},".
                            builder.Append(string.Format("{{{0}-}},", focalPoint.PhaseMother));
                        }
                        else
                        {
                            builder.Append("{--},");
                        }
                        builder.Append("\"(ll,lm)\"");
                    }
                    else
                    {
                        builder.Append("<nnxnp>,");
                        if (focalPoint.PhaseFather != -1)
                        {
                            builder.Append(string.Format("{{-{0}}},", focalPoint.PhaseFather));
                        }
                        else
                        {
                            builder.Append("{--},");
                        }
                        builder.Append("\"(nn,np)\"");
                    }

                    foreach (var individual in _population.Individuals)
                    {
                        builder.Append(",");
						
                        if (parentType == ParentType.Mother)
                        {
                            // Values are written exactly as returned, with no mapping to letters.
                            builder.Append(individual.Value.GetFocalPointDataMother(focalPoint, hkImputationRule).ValueMother);
                        }
                        else
                        {
                            builder.Append(individual.Value.GetFocalPointDataFather(focalPoint, hkImputationRule).ValueFather);
                        }
						
                    }
                    streamWriter.WriteLine(builder.ToString().TrimEnd());
                }
            }
        }

        #endregion
    }
}
