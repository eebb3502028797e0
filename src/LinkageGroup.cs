/*
 * Keeps the focal points of one linkage group by id. The first call for an id fixes its
 * description; later calls return that same object and ignore their phase arguments, so a caller
 * that learns a phase later updates the returned object.
 */
using System.Collections.Generic;
using System.Linq;

namespace HaploblockAggregator.Core
{
    public sealed class LinkageGroup
    {
        public LinkageGroup()
        {
            _focalPoints = new Dictionary<string, HaploblockDescription>();
        }

        public string Name { get; set; }

        private Dictionary<string, HaploblockDescription> _focalPoints;
        public IEnumerable<HaploblockDescription> FocalPoints
        {
            get { return _focalPoints.Select((fp) => fp.Value); }
        }

        public HaploblockDescription GetOrAddFocalPoint(string focalPointId, int phaseFather, int phaseMother)
        {
            if (!_focalPoints.ContainsKey(focalPointId))
            {
                _focalPoints.Add(focalPointId, new HaploblockDescription { FocalPointId = focalPointId, PhaseFather = phaseFather, PhaseMother = phaseMother });
            }

            return _focalPoints[focalPointId];
        }
    }
}
