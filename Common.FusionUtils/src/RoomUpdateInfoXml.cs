using System.Collections.Generic;
using System.Xml.Serialization;

namespace Common.FusionUtils
{
    /// <summary>
    /// The file the main program writes for a script: the rooms to open and how the script
    /// ends. A new instance opens the rooms for editing and leaves Fusion running.
    /// </summary>
    [XmlRoot("RoomUpdateInfo", IsNullable = false)]
    public class RoomUpdateInfoXml
    {
        public RoomUpdateInfoXml()
        {
            this.OpenRoomForEdit = true;
            this.Rooms = new List<RoomXml>();
        }

        /// <summary>
        /// The rooms do not exist yet and are created from the catalogue library's first group.
        /// </summary>
        [XmlAttribute]
        public bool NewRoom { get; set; }

        /// <summary>
        /// The first room that opens is left open for the user; otherwise each room is saved and
        /// closed.
        /// </summary>
        [XmlAttribute]
        public bool OpenRoomForEdit { get; set; }

        [XmlAttribute]
        public bool ExitFusionAtEnd { get; set; }

        /// <summary>
        /// Progress is sent over the progress pipe, one report a room and a finished one at the end.
        /// </summary>
        [XmlAttribute]
        public bool SendProgress { get; set; }

        [XmlElement("Room")]
        public List<RoomXml> Rooms { get; set; }
    }
}
