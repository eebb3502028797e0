/*
 * Writes a comma-separated table where each individual gets two adjacent columns, the mother's
 * back-cross code and the father's back-cross code, for every focal point of every linkage group.
 * Write(string) creates or overwrites the file and calls Write(StreamWriter), which writes the
 * header and then the body. Each linkage group gets one HkImputationRule from both parents'
 * rewrite rules, and it is used for all of that group's lookups. Each cell goes through
 * getBackCrossCode with that parent's own phase.
 */
using System.IO;
using System.Text;

namespace HaploblockAggregator.Core
{
    public sealed class IntegratedBackCrossFileCreator
    {
        #region Private variables

        Population _population;

        #endregion

        #region Constructors

        public IntegratedBackCrossFileCreator(Population population)
        {
            _population = population;
        }

        #endregion

        #region Public methods

        public void Write(string filename)
        {
            using (var sw = new StreamWriter(filename, false))
            {
                Write(sw);
            }
        }

        /// <summary>
        /// The caller's writer is neither closed nor disposed here.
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
            builder.Append("LG,FP");
            foreach (var individual in _population.Individuals)
            {
                // The header gives each individual an "M_" column followed by a "P_" column. The
                // body appends mother then father in the same order, so the two must be changed
                // together.
                builder.Append(",M_");
                builder.Append(individual.Value.IndividualId);
                builder.Append(",P_");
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

                    foreach (var individual in _population.Individuals)
                    {
                        builder.Append(",");
                        builder.Append(getBackCrossCode(individual.Value.GetFocalPointDataMother(focalPoint, hkImputationRule).ValueMother, focalPoint.PhaseMother));
                        builder.Append(",");
                        builder.Append(getBackCrossCode(individual.Value.GetFocalPointDataFather(focalPoint, hkImputationRule).ValueFather, focalPoint.PhaseFather));
                    }
                    streamWriter.WriteLine(builder.ToString().TrimEnd());
                }
            }
        }

        /// <summary>
        /// Phase 0 sends ll or nn to "a" and lm or np to "h", and phase 1 swaps the letters; any
        /// other phase or code gives "-". Example: mother "ll" at phase 0 and father "nn" at phase
        /// 1 give the cells "a,h".
        /// </summary>
        private string getBackCrossCode(string code, int phase)
        {
            if (phase == 0)
            {
                if (code == "ll" || code == "nn")
                {
                    return "a";
                }
                else if (code == "lm" || code == "np")
                {
                    return "h";
                }
            }
            else if (phase == 1)
            {
                if (code == "ll" || code == "nn")
                {
                    return "h";
                }
                else if (code == "lm" || code == "np")
                {
                    return "a";
                }
            }
            return "-";
        }
        #endregion
    }
}
