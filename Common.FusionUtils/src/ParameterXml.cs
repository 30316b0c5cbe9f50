using System.Xml.Serialization;

namespace Common.FusionUtils
{
    /// <summary>
    /// One named value of an action, e.g. ("DesignId", "12").
    /// </summary>
    [XmlType("Parameter")]
    public class ParameterXml
    {
        /// <summary>
        /// Empty constructor used for serializer
        /// </summary>
        public ParameterXml()
        {
        }

        public ParameterXml(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }
}
