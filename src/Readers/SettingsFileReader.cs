/*
 * Reads the aggregator settings from an XML file by deserializing it with XmlSerializer, and
 * closes the file reader once deserializing ends.
 */
using System.Xml.Serialization;
using System.IO;

namespace HaploblockAggregator.Core.Readers
{
    public sealed class SettingsFileReader
    {
        public static Settings.HaploblockAggregatorSettings FromXmlFile(string filename)
        {
            using (var sr = new StreamReader(filename))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Settings.HaploblockAggregatorSettings));
                return (Settings.HaploblockAggregatorSettings)serializer.Deserialize(sr);
            }            
        }
    }
}
