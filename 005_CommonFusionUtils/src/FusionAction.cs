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
        
        [XmlEnum("3")]
        UpdateSelections,
        
        [XmlEnum("4")]
        GetUnits,
        
        [XmlEnum("5")]
        SetGeneralTexts,
        
        [XmlEnum("6")]
        ExportImage,
    }
}
