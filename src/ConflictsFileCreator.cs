/*
 * Writes a comma-separated table that marks, for every individual at every focal point, which
 * parents' data is flagged as a conflict. Write(string) creates or overwrites the file and hands
 * off to Write(StreamWriter), which writes an "LG,FP" header with one column per individual and
 * then one row per focal point. Each linkage group gets one HkImputationRule built from both
 * parents' rewrite rules, and it is reused for all of that group's focal points and individuals.
 */
using System.IO;
using System.Text;

namespace HaploblockAggregator.Core
{
    public sealed class ConflictsFileCreator
    {
        #region Private variables

        Population _population;

        #endregion

        #region Constructors

        public ConflictsFileCreator(Population population)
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
        /// The caller keeps ownership of the writer; it is not disposed here.
        /// </summary>
        public void Write(StreamWriter streamWriter)
        {
            writeConflictOutputHeader(streamWriter);
            writeConflictOutputBody(streamWriter);
        }

        #endregion

        #region Private methods

        private void writeConflictOutputHeader(StreamWriter streamWriter)
        {
            var builder = new StringBuilder();
            builder.Append("LG,FP");
            // The header and the body both iterate Individuals, so each header id names the
            // individual whose cell sits in the same column of every row.
            foreach (var individual in _population.Individuals)
            {
                builder.Append(",");
                builder.Append(individual.Value.IndividualId);
            }
            streamWriter.WriteLine(builder.ToString().TrimEnd());
        }

        private void writeConflictOutputBody(StreamWriter streamWriter)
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

                        bool mother = individual.Value.GetFocalPointDataMother(focalPoint, hkImputationRule).IsConflictMother;
                        bool father = individual.Value.GetFocalPointDataFather(focalPoint, hkImputationRule).IsConflictFather;
                        // Cell codes: "ln" when both flags are set, "l" for the mother only, "n"
                        // for the father only, and "-" for neither.
                        if (mother && father)
                        {
                            builder.Append("ln");
                        }
                        else
                        {
                            if (mother)
                            {
                                builder.Append("l");
                            }
                            else
                            {
                                if (father)
                                {
                                    builder.Append("n");
                                }
                                else
                                {
                                    builder.Append("-");
                                }
                            }
                        }
                    }
                    streamWriter.WriteLine(builder.ToString().TrimEnd());
                }
            }
        }

        #endregion
    }
}
