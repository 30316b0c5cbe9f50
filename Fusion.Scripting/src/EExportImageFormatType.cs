namespace Fusion.Scripting {
    /// <summary>
    /// The file format an exported view or screen is written in.
    /// </summary>
    public enum EExportImageFormatType {
        EXPORT_IMAGE_FORMAT_PNG
    }
}
