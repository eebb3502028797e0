/*
 * Names a focal point and its mother and father phases.
 */
namespace HaploblockAggregator.Core
{
    public sealed class HaploblockDescription
    {
        public string FocalPointId { get; set; }
        public int PhaseMother { get; set; }
        public int PhaseFather { get; set; }
    }
}
