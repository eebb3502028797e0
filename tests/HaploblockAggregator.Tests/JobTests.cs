/*
 * Runs the aggregation on one fixed seven-row data set for individuals A, B and C and checks each
 * output table, the saved settings and the log against exact lines. The two Lazy fields run Go on
 * that data once each, with partial cross-pollination codes kept or omitted, and the tests then
 * read files from those shared output folders. Tests that need other input build their own folder
 * with Runs.
 */
using System;
using System.IO;
using HaploblockAggregator.Core;
using HaploblockAggregator.Core.Readers;
using HaploblockAggregator.Core.Settings;
using HaploblockAggregator.Core.Utils;
using Xunit;

namespace HaploblockAggregator.Tests
{
    /// <summary>
    /// One test for each job of a run, sharing the runs of Go where they can.
    /// </summary>
    public sealed class JobTests
    {
        #region Shared runs

        // HB1: both phases are unknown in m0 and filled from m1; m2 is in the opposite mother phase.
        // HB2: the mother phase stays unknown; m4 is in the opposite father phase and B conflicts.
        // HB3: A conflicts in both parents, B in the mother only.
        private static readonly string[] _rows =
        {
            "LG1,HB1,m0,{--},--,--,--",
            "LG1,HB1,m1,{01},ee,fg,eg",
            "LG1,HB1,m2,{1-},lm,ll,--",
            "LG1,HB2,m3,{-0},nn,np,nn",
            "LG1,HB2,m4,{-1},np,np,--",
            "LG2,HB3,m5,{00},ee,ee,ee",
            "LG2,HB3,m6,{00},fg,ef,ee"
        };

        /// <summary>
        /// Go runs only when a test first reads Value, and the folder it returns is reused by every
        /// later test, so the result does not depend on test order.
        /// </summary>
        private static readonly Lazy<string> _run = new Lazy<string>(() => Runs.Go("A,B,C", false, _rows));
        /// <summary>
        /// This second run differs only in the omit flag. Only the HB3 cross-pollination row and
        /// the settings round trip read it.
        /// </summary>
        private static readonly Lazy<string> _omitRun = new Lazy<string>(() => Runs.Go("A,B,C", true, _rows));

        #endregion

        #region Tests

        [Fact]
        public void StartWritesTablesAndFailsWithoutArgument()
        {
            string folder = Runs.NewFolder();
            // WriteData turns "LG1,HB1,m1,{00},ee" into "LG1,HB1,m1,<x>,{00},x,ee" under a header
            // with the single individual A.
            string data = Runs.WriteData(folder, "data.csv", "A", "LG1,HB1,m1,{00},ee");
            string settings = Path.Combine(folder, "settings.xml");
            File.WriteAllText(settings, "<HaploblockAggregatorSettings><DataFiles><DataFile>" + data + "</DataFile></DataFiles><OutputFolder>" + folder + "</OutputFolder></HaploblockAggregatorSettings>");

            // Main gets exactly one argument, so it reads the settings and runs Go, which writes
            // every file checked below.
            Assert.Equal(0, Program.Main(new[] { settings }));
            foreach (string file in new[] { "CodesMother.csv", "CodesFather.csv", "CodesBackCrossMother.csv", "CodesBackCrossFather.csv", "CodesBackCrossCombined.csv", "CodesCrossPollination.csv", "Conflicts.csv", "HapAgg.xml", "Log.txt" })
            {
                Assert.True(File.Exists(Path.Combine(folder, file)), file);
            }
            // With no argument, Main prints the usage line and returns 1 before it reads any
            // settings.
            Assert.NotEqual(0, Program.Main(new string[0]));
        }

        [Fact]
        public void PerParentTablesHoldOneConsensusCodePerBlock()
        {
            // The mother table keeps only the first phase character and the father table only the
            // second. So HB1's filled phase {01} becomes {0-} here and {-1} below. HB2 stays all
            // missing because its mother phase is unknown. HB3 is missing for A and B, which
            // conflict in the mother.
            Assert.Equal(new[]
            {
                "LG,FP,SegrT,Phase,Classif.,A,B,C",
                "LG1,HB1,<lmxll>,{0-},\"(ll,lm)\",ll,lm,ll",
                "LG1,HB2,<lmxll>,{--},\"(ll,lm)\",--,--,--",
                "LG2,HB3,<lmxll>,{0-},\"(ll,lm)\",--,--,ll"
            }, Runs.Lines(_run.Value, "CodesMother.csv"));
            // In HB2, B is np in m3 and np in m4. Because m4 is in the opposite father phase, that
            // becomes nn, so B conflicts and is set to missing.
            Assert.Equal(new[]
            {
                "LG,FP,SegrT,Phase,Classif.,A,B,C",
                "LG1,HB1,<nnxnp>,{-1},\"(nn,np)\",nn,np,np",
                "LG1,HB2,<nnxnp>,{-0},\"(nn,np)\",nn,--,nn",
                "LG2,HB3,<nnxnp>,{-0},\"(nn,np)\",--,nn,nn"
            }, Runs.Lines(_run.Value, "CodesFather.csv"));
        }

        [Fact]
        public void BackCrossTablesCodeByPhase()
        {
            // The letter depends on the phase. In HB1 mother phase 0, ll gives a and lm gives h.
            // In HB1 father phase 1, nn gives h and np gives a. In HB2 father phase 0, nn gives a.
            Assert.Equal(new[] { "LG,FP,A,B,C", "LG1,HB1,a,h,a", "LG1,HB2,-,-,-", "LG2,HB3,-,-,a" }, Runs.Lines(_run.Value, "CodesBackCrossMother.csv"));
            Assert.Equal(new[] { "LG,FP,A,B,C", "LG1,HB1,h,a,a", "LG1,HB2,a,-,a", "LG2,HB3,-,a,a" }, Runs.Lines(_run.Value, "CodesBackCrossFather.csv"));
        }

        [Fact]
        public void CombinedBackCrossTableHasMotherThenFatherColumns()
        {
            // Each individual gets an M_ column with its mother back-cross code followed by a P_
            // column with its father code. For A in HB1 that is a from the mother table and h from
            // the father table.
            Assert.Equal(new[]
            {
                "LG,FP,M_A,P_A,M_B,P_B,M_C,P_C",
                "LG1,HB1,a,h,h,a,a,a",
                "LG1,HB2,-,a,-,-,-,a",
                "LG2,HB3,-,-,-,a,a,a"
            }, Runs.Lines(_run.Value, "CodesBackCrossCombined.csv"));
        }

        [Fact]
        public void CrossPollinationTableCombinesBothParents()
        {
            // HB2 has no mother phase, so its row is the father row unchanged. In HB3, B has no
            // mother code because of its conflict but nn from the father, which leaves the partial
            // code -c.
            Assert.Equal(new[]
            {
                "LG,FP,SegrT,Phase,Classif.,A,B,C",
                "LG1,HB1,<abxcd>,{01},\"(ac,ad,bc,bd)\",ac,bd,ad",
                "LG1,HB2,<nnxnp>,{-0},\"(nn,np)\",nn,--,nn",
                "LG2,HB3,<abxcd>,{00},\"(ac,ad,bc,bd)\",--,-c,ac"
            }, Runs.Lines(_run.Value, "CodesCrossPollination.csv"));
            // With partial codes omitted, that same B value in HB3 becomes fully missing.
            Assert.Equal("LG2,HB3,<abxcd>,{00},\"(ac,ad,bc,bd)\",--,--,ac", Runs.Lines(_omitRun.Value, "CodesCrossPollination.csv")[3]);
        }

        [Fact]
        public void ConflictsTableNamesTheConflictingParents()
        {
            // l marks a conflict in the mother (lmxll) and n one in the father (nnxnp). A in HB3
            // has both, giving ln.
            Assert.Equal(new[] { "LG,FP,A,B,C", "LG1,HB1,-,-,-", "LG1,HB2,-,n,-", "LG2,HB3,ln,l,-" }, Runs.Lines(_run.Value, "Conflicts.csv"));
        }

        [Fact]
        public void SavedSettingsReadBackToTheSameRun()
        {
            // Go saves the settings it ran with as HapAgg.xml in the output folder. Reading that
            // file back gives the same data path, folder and omit flag.
            HaploblockAggregatorSettings settings = SettingsFileReader.FromXmlFile(Path.Combine(_omitRun.Value, "HapAgg.xml"));

            Assert.Equal(new[] { Path.Combine(_omitRun.Value, "data.csv") }, settings.DataFiles);
            Assert.Equal(_omitRun.Value, settings.OutputFolder);
            Assert.True(settings.OmitPartialCodesCrossPollinationOutput);
        }

        [Fact]
        public void SeveralDataFilesMergeIndividualsAndSkipMissingFiles()
        {
            string folder = Runs.NewFolder();
            var settings = new HaploblockAggregatorSettings { OutputFolder = folder };
            settings.DataFiles.Add(Runs.WriteData(folder, "one.csv", "A,B", "LG1,HB1,m1,{00},ll,lm"));
            // This file does not exist. Go still finishes and merges only the two written files.
            settings.DataFiles.Add(Path.Combine(folder, "missing.csv"));
            settings.DataFiles.Add(Runs.WriteData(folder, "two.csv", "B,C", "LG1,HB1,m2,{00},nn,np"));

            new HaploblockAggregatorMain(new StringLogger()).Go(settings);

            // Individuals are the union of both file headers in order A, B, C. A individual absent
            // from a file gets -- for that file's markers.
            Assert.Equal(new[] { "LG,FP,SegrT,Phase,Classif.,A,B,C", "LG1,HB1,<lmxll>,{0-},\"(ll,lm)\",ll,lm,--" }, Runs.Lines(folder, "CodesMother.csv"));
            Assert.Equal(new[] { "LG,FP,SegrT,Phase,Classif.,A,B,C", "LG1,HB1,<nnxnp>,{-0},\"(nn,np)\",--,nn,np" }, Runs.Lines(folder, "CodesFather.csv"));
            Assert.False(File.Exists(Path.Combine(folder, "CodesCrossPollination.csv")));
        }

        [Fact]
        public void LogFileHoldsTheRun()
        {
            // The log starts with the reading message, reports the seven data rows as seven
            // markers, includes the HB2 conflict warning and ends with Done!.
            string[] log = Runs.Lines(_run.Value, "Log.txt");

            Assert.Equal("Reading focal points data!", log[0]);
            Assert.Contains("- Read 7 markers from population", log);
            Assert.Contains("- Warning: the values for focal point HB2 for individual B are conflicting. Conflicting values are np and nn. The values are set to missing.", log);
            Assert.Equal("Done!", log[log.Length - 1]);
        }

        #endregion
    }
}
