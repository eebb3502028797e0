/*
 * Holds the aggregator's settings in a shape XmlSerializer can read and write, with the data files
 * listed as repeated DataFile elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace HaploblockAggregator.Core.Settings
{
    public sealed class HaploblockAggregatorSettings
    {
        #region Constructors

        public HaploblockAggregatorSettings()
        {
            // Starts with an empty list, so a new instance never has a null DataFiles.
            DataFiles = new List<string>();
        }

        #endregion

        #region Public properties

        [XmlArrayItem("DataFile")]
        public List<string> DataFiles { get; set; }
        public string OutputFolder { get; set; }
        public bool OmitPartialCodesCrossPollinationOutput { get; set; }

        #endregion
    }
}
