using System.Xml.Serialization;

namespace Common.FusionUtils
{
    [System.Serializable]
    public enum FusionAction
    {
        /// <summary>
        /// XML holds these number strings, so renaming members keeps serialized data readable.
        /// Later members take 2 to 6 in order.
        /// </summary>
        [XmlEnum("1")]
        SetCustomerName = 1,

        [XmlEnum("2")]
        SetCustomerAddress,
        
        /// <summary>
        /// Updates the room's styles from the design file beside the room file.
        /// </summary>
        [XmlEnum("3")]
        SetDesignImages,
        
        /// <summary>
        /// Sends the room's units over the units pipe.
        /// </summary>
        [XmlEnum("4")]
        UpdateData,
        
        /// <summary>
        /// Writes each parameter as a general text (the custom fields).
        /// </summary>
        [XmlEnum("5")]
        SetCustomFields,
        
        /// <summary>
        /// Exports the room's plan image, and optionally the installation images, over the image pipe.
        /// </summary>
        [XmlEnum("6")]
        RoomClosed,
    }
}
