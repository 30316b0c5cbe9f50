using System.Collections.Generic;
using System.Xml.Serialization;

namespace Common.FusionUtils
{
    /// <summary>
    /// An action for the scripts to run on a room, with its parameters.
    /// </summary>
    [XmlType("Action")]
    public class ActionXml
    {
        /// <summary>
        /// Empty constructor used for serializer
        /// </summary>
        public ActionXml()
        {
            this.Parameters = new List<ParameterXml>();
        }

        public ActionXml(FusionAction action, List<ParameterXml> parameters)
        {
            this.Action = action;
            this.Parameters = parameters;
        }

        [XmlAttribute]
        public FusionAction Action { get; set; }

        [XmlElement("Parameter")]
        public List<ParameterXml> Parameters { get; set; }
    }
}
