/*
 * Holds one individual's aggregated score at a focal point: phase and value per parent, plus flags
 * marking a parent's value as conflicting.
 */
namespace HaploblockAggregator.Core
{
    public sealed class HaploblockData
    {
        public int PhaseFather { get; set; }
        public int PhaseMother { get; set; }
        public string ValueFather { get; set; }
        public string ValueMother { get; set; }
        public bool IsConflictMother { get; set; }
        public bool IsConflictFather { get; set; }

        public HaploblockData()
        {
            IsConflictMother = false;
            IsConflictFather = false;
        }
    }
}
