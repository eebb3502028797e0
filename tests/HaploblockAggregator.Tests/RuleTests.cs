/*
 * Checks that reading errors throw and are written to Log.txt, and that the imputation rules shape
 * the cross-pollination, per-parent and conflict tables. The theory runs each bad input in a fresh
 * current directory. The shared Lazy run uses four individuals whose blocks each exercise one
 * rule.
 */
using System;
using System.IO;
using HaploblockAggregator.Core;
using HaploblockAggregator.Core.Settings;
using HaploblockAggregator.Core.Utils;
using Xunit;

namespace HaploblockAggregator.Tests
{
    /// <summary>
    /// The reading errors and the imputation rules that the tables rest on.
    /// </summary>
    public sealed class RuleTests
    {
        #region Shared runs

        /// <summary>
        /// This is a const so it can be passed as an attribute argument in InlineData.
        /// </summary>
        private const string _header = "LG,HB,Marker,SegrT,Phase,Classif.,A";

        // HB1 gives LG1 its hh/kk rule in the same phase, HB2 gives LG2 its rule in the opposite phase.
        // HB3: A and B resolve hk from the other parent (also in the opposite phase), C has a conflict
        // in the father, D only hk.
        private static readonly Lazy<string> _run = new Lazy<string>(() => Runs.Go("A,B,C,D", false,
            "LG1,HB1,m1,{00},ee,--,--,--",
            "LG1,HB1,m2,{00},kk,hh,--,--",
            "LG1,HB3,m5,{00},nn,ll,nn,--",
            "LG1,HB3,m6,{00},hk,hk,np,hk",
            "LG1,HB3,m7,{00},--,--,hk,--",
            "LG1,HB3,m8,{11},hk,hk,--,--",
            "LG2,HB2,m3,{00},ee,--,--,--",
            "LG2,HB2,m4,{11},kk,hh,--,--"));

        #endregion

        #region Tests

        /// <summary>
        /// The cases cover a wrong header name at index 3, a row with one value more than the
        /// header, an unknown code zz, no data file at all (a null row adds none) and an empty
        /// output folder.
        /// </summary>
        [Theory]
        [InlineData("LG,HB,Marker,Segr,Phase,Classif.,A", "LG1,HB1,m1,<x>,{00},x,ll", ".", "The expected header at column 3 should be SegrT.")]
        [InlineData(_header, "LG1,HB1,m1,<x>,{00},x,ll,lm", ".", "number of marker values does not match file header of file ./data.csv at line 2")]
        [InlineData(_header, "LG1,HB1,m1,<x>,{00},x,zz", ".", "- Warning: wrong value zz for focal point m1 of individual A on line 2")]
        [InlineData(_header, null, ".", "Error: No data files specified!")]
        [InlineData(_header, "LG1,HB1,m1,<x>,{00},x,ll", "", "Error: output directory not specified!")]
        public void ReadingErrorsThrowAndAreLogged(string header, string row, string outputFolder, string expected)
        {
            string current = Directory.GetCurrentDirectory();
            // Each case needs a fresh current directory because the relative ./data.csv and
            // Log.txt resolve against it. It is process-wide, so the finally block restores it.
            Directory.SetCurrentDirectory(Runs.NewFolder());
            try
            {
                var settings = new HaploblockAggregatorSettings { OutputFolder = outputFolder };
                if (row != null)
                {
                    File.WriteAllLines("data.csv", new[] { header, row });
                    settings.DataFiles.Add("./data.csv");
                }

                // ThrowsAny also accepts exceptions derived from Exception, so the cases can throw
                // different types.
                Exception error = Assert.ThrowsAny<Exception>(() => new HaploblockAggregatorMain(new StringLogger()).Go(settings));

                Assert.Contains(expected, error.Message);
                // Go writes "Errors message: " plus the message to Log.txt in the current
                // directory before the exception reaches the test.
                Assert.Contains("Errors message: " + error.Message, File.ReadAllText("Log.txt"));
            }
            finally
            {
                Directory.SetCurrentDirectory(current);
            }
        }

        [Fact]
        public void HhKkRuleKeepsThePairingInPhaseAndSwapsItOutOfPhase()
        {
            string[] lines = Runs.Lines(_run.Value, "CodesCrossPollination.csv");

            // HB1 has its kk/hh marker in phase {00}, which gives ac for A and bd for B. HB2 on
            // LG2 has its marker in phase {11}, yet ends with the same codes. Row 3 is HB2 because
            // LG1 contributes HB1 and HB3 first.
            Assert.Equal("LG1,HB1,<abxcd>,{00},\"(ac,ad,bc,bd)\",ac,bd,--,--", lines[1]);
            Assert.Equal("LG2,HB2,<abxcd>,{00},\"(ac,ad,bc,bd)\",ac,bd,--,--", lines[3]);
        }

        [Fact]
        public void HkIsResolvedFromTheOtherParent()
        {
            // In HB3, A's hk is resolved to lm because its father code is nn, and B's becomes np
            // from its mother ll. C conflicts in both parents (ln). D has only hk, so it stays
            // missing everywhere.
            Assert.Equal("LG1,HB3,<lmxll>,{0-},\"(ll,lm)\",lm,ll,--,--", Runs.Lines(_run.Value, "CodesMother.csv")[2]);
            Assert.Equal("LG1,HB3,<nnxnp>,{-0},\"(nn,np)\",nn,np,--,--", Runs.Lines(_run.Value, "CodesFather.csv")[2]);
            Assert.Equal("LG1,HB3,-,-,ln,-", Runs.Lines(_run.Value, "Conflicts.csv")[2]);
        }

        #endregion
    }
}
