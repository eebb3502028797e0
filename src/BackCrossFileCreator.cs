/*
 * Writes a comma-separated table with one row per focal point of every linkage group and one
 * column per individual, each cell a single-letter code for one chosen parent. Write(string, ...)
 * creates or overwrites the file and passes the writer to Write(StreamWriter, ...), which writes
 * the header and then the body. The body builds one HkImputationRule per linkage group from both
 * parents' rewrite rules and uses it for every individual lookup in that group. It then maps the
 * chosen parent's value and phase through getBackCrossCode.
 */
using System.IO;
using System.Text;

namespace HaploblockAggregator.Core
{
    public sealed class BackCrossFileCreator
    {
        #region Private variables

        /// <summary>
        /// Supplies the individuals, linkage groups, rewrite rules and per-individual focal point
        /// data; it is set once in the constructor.
        /// </summary>
        Population _population;

        #endregion

        #region Constructors

        public BackCrossFileCreator(Population population)
        {
            _population = population;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// The file is created or truncated, and the writer is disposed when the using block ends.
        /// </summary>
        public void Write(string filename, ParentType parentType)
        {
            using (var sw = new StreamWriter(filename, false))
            {
                Write(sw, parentType);
            }
        }

        /// <summary>
        /// Does not close or dispose the caller's writer.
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
            builder.Append("LG,FP");
            // Columns follow the enumeration order of Individuals. The body walks the same
            // collection, so the cells line up with these ids.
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
                // Both rules are built even when only one parent is written, because the
                // imputation rule takes the pair.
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
						
                        if (parentType == ParentType.Mother)
                        {
                            builder.Append(getBackCrossCode(individual.Value.GetFocalPointDataMother(focalPoint, hkImputationRule).ValueMother, focalPoint.PhaseMother));
                        }
                        else
                        {
                            builder.Append(getBackCrossCode(individual.Value.GetFocalPointDataFather(focalPoint, hkImputationRule).ValueFather, focalPoint.PhaseFather));
                        }
						
                    }
                    streamWriter.WriteLine(builder.ToString().TrimEnd());
                }
            }
        }

        /// <summary>
        /// Phase 0 maps ll or nn to "a" and lm or np to "h", and phase 1 swaps the letters. Any
        /// other phase, such as -1, or any other code gives "-". Example: code "np" with phase 1
        /// gives "a".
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
