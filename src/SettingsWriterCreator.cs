/*
 * Saves the aggregator settings to an XML file with XmlSerializer, overwriting any existing file,
 * in the shape SettingsFileReader reads back.
 */
using System.Xml.Serialization;
using System.IO;

namespace HaploblockAggregator.Core
{
    public sealed class SettingsWriterCreator
    {
        public static void ToXmlFile(Settings.HaploblockAggregatorSettings settings, string filename)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Settings.HaploblockAggregatorSettings));
            using (var writer = new StreamWriter(filename))
            {
                serializer.Serialize(writer, settings);
            }
        }
    }
}
