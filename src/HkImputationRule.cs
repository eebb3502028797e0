/*
 * Rewrites the abstract codes hh, kk and hk into concrete mother codes (ll/lm) or father codes
 * (nn/np). Each constructor map sends hh and kk to opposite concrete codes. From the two maps a
 * cross map is built that, for an hk value, reads the other parent's concrete code and returns
 * this parent's code. Values with no rule, and codes other than hh, kk and hk, come back
 * unchanged.
 */
using System.Collections.Generic;

namespace HaploblockAggregator.Core
{
    public sealed class HkImputationRule
    {
        private Dictionary<string, string> _rewriteRuleMother;
        private Dictionary<string, string> _rewriteRuleFather;
        private Dictionary<string, string> _rewriteRulesHk;

        public HkImputationRule(Dictionary<string, string> rewriteRuleMother, Dictionary<string, string> rewriteRuleFather)
        {
            _rewriteRuleMother = rewriteRuleMother;
            _rewriteRuleFather = rewriteRuleFather;

            if (rewriteRuleFather != null && rewriteRuleMother != null)
            {
                // Example with father {kk:nn, hh:np} and mother {kk:ll, hh:lm}: np→ll, nn→lm,
                // lm→nn, ll→np. Father keys are nn/np and mother keys ll/lm, so the four keys do
                // not collide; both maps must contain hh and kk.
                _rewriteRulesHk = new Dictionary<string, string>();
                _rewriteRulesHk.Add(rewriteRuleFather["hh"], rewriteRuleMother["kk"]);
                _rewriteRulesHk.Add(rewriteRuleFather["kk"], rewriteRuleMother["hh"]);

                _rewriteRulesHk.Add(rewriteRuleMother["hh"], rewriteRuleFather["kk"]);
                _rewriteRulesHk.Add(rewriteRuleMother["kk"], rewriteRuleFather["hh"]);
            }
        }

        private static Dictionary<string, string> _rewriteRulesNotInPhase =
        new Dictionary<string, string> 
        {  { "ll", "lm" }, { "lm", "ll" }, { "nn", "np" },
          { "np", "nn" }, { "--", "--" }, { "hk", "hk" },
          { "kk", "hh" }, { "hh", "kk" } 
        };

        /// <summary>
        /// Without a father rule nothing changes. An hk father becomes concrete only when the
        /// mother rule exists too and valueMother is a cross map key; with the maps above, hk
        /// beside mother ll gives np.
        /// </summary>
        public string ImputeFather(string valueFather, string valueMother)
        {
            if (_rewriteRuleFather != null)
            {
                if (valueFather == "hh")
                {
                    return _rewriteRuleFather["hh"];
                }
                else if (valueFather == "kk")
                {
                    return _rewriteRuleFather["kk"];
                }
                else if (valueFather == "hk" && _rewriteRulesHk != null && _rewriteRulesHk.ContainsKey(valueMother))
                {
                    return _rewriteRulesHk[valueMother];
                }
            }

            return valueFather;
        }

        public string ImputeHhKkFather(string valueFather)
        {
            return ImputeFather(valueFather, string.Empty);
        }

        public string ImputeHkFather(string valueMother)
        {
            return ImputeFather("hk", valueMother);
        }

        /// <summary>
        /// Mirror of ImputeFather: an hk mother is resolved from the father's concrete code, so
        /// father nn gives lm with the maps above.
        /// </summary>
        public string ImputeMother(string valueMother, string valueFather)
        {
            if (_rewriteRuleMother != null)
            {
                if (valueMother == "hh")
                {
                    return _rewriteRuleMother["hh"];
                }
                else if (valueMother == "kk")
                {
                    return _rewriteRuleMother["kk"];
                }
                else if (valueMother == "hk" && _rewriteRulesHk != null && _rewriteRulesHk.ContainsKey(valueFather))
                {
                    return _rewriteRulesHk[valueFather];
                }
            }

            return valueMother;
        }

        public string ImputeHhKkMother(string valueMother)
        {
            return ImputeMother(valueMother, string.Empty);
        }

        public string ImputeHkMother(string valueFather)
        {
            return ImputeMother("hk", valueFather);
        }
    }
}
