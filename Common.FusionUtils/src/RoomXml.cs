using System.Collections.Generic;
using System.Xml.Serialization;

namespace Common.FusionUtils
{
    /// <summary>
    /// A room (design file) and the actions to run on it, in order.
    /// </summary>
    [XmlType("Room")]
    public class RoomXml
    {
        /// <summary>
        /// Empty constructor used for serializer
        /// </summary>
        public RoomXml()
        {
            this.Actions = new List<ActionXml>();
        }

        public RoomXml(string romFileName, List<ActionXml> actions)
        {
            this.RomFileName = romFileName;
            this.Actions = actions;
        }

        /// <summary>
        /// Full path of the room's design file.
        /// </summary>
        [XmlAttribute]
        public string RomFileName { get; set; }

        [XmlElement("Action")]
        public List<ActionXml> Actions { get; set; }
    }
}
