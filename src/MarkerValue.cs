using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace HaploblockAggregator.Core
{
    /// <summary>
    /// One marker score split into the code seen from each parent, with each parent's phase.
    /// </summary>
    public sealed class MarkerValue
    {
        // hh is AA x AA -> data prefers hh to be consistent
        // hk is AA x AB -> data points determine hk, -- otherwise
        // kk is AB x AB -> data prefers kk to be consistent
        // ee is AA x BB -> becomes ll for mother, nn for father
        // ef is AA x BC -> becomes ll/lm for mother, nn/--
        // eg is AA x CC -> becomes ll for mother, np for father
        // fg is AB x AC -> becomes lm for mothers, np for father
        // ll is BB x AA -> becomes ll for mother, missing for father
        // lm is BC x AA -> becomes lm/ll for mother, missing/nn for father
        // nn is CC x AA -> becomes -- (unknown) for mother, nn for father
        // np is AC x AA -> becomes -- (unknown) for mother, np for father
        // h- is BB x AB -> becomes -- (unknown) for both mother and father
        private static Dictionary<string, string> _rewriteRulesMother =
            new Dictionary<string, string> 
            { 
                { "hh", "hh" }, { "hk", "hk" },
                { "kk", "kk" }, { "ee", "ll" },
                { "ef", "lm" }, { "eg", "ll" },
                { "fg", "lm" }, { "ll", "ll" },
                { "lm", "lm" }, { "nn", "--" },
                { "np", "--" }, { "h-", "--" },
                { "--", "--" }
            };

        private static Dictionary<string, string> _rewriteRulesFather =
           new Dictionary<string, string>
             { 
                { "hh", "hh" }, { "hk", "hk" },
                { "kk", "kk" }, { "ee", "nn" },
                { "ef", "nn" }, { "eg", "np" },
                { "fg", "np" }, { "ll", "--" },
                { "lm", "--" }, { "nn", "nn" },
                { "np", "np" }, { "h-", "--" },
                { "--", "--" }
            };

        public MarkerValue() { }

        public MarkerValue(string markerString, int phaseMother, int phaseFather)
        {
            // Remove duplicate white space from the marker string
            string valueMarker = Regex.Replace(markerString.Trim(), @"\s+", " ").ToLower();

            // An unknown segregation code throws KeyNotFoundException; the caller turns this into
            // a logged error.
            string valueMother = _rewriteRulesMother[valueMarker];
            string valueFather = _rewriteRulesFather[valueMarker];

            PhaseMother = phaseMother;
            ValueMother = valueMother;
            PhaseFather = phaseFather;
            ValueFather = valueFather;
        }

        public int PhaseFather { get; set; }
        public int PhaseMother { get; set; }
        public string ValueFather { get; set; }
        public string ValueMother { get; set; }
    }
}
