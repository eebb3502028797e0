/*
 * Selects which parent's data a writer reads; Father is 0 and Mother is 1.
 */
namespace HaploblockAggregator.Core
{
    public enum ParentType
    {
        Father,
        Mother
    }
}
