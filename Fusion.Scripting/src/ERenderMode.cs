namespace Fusion.Scripting {
    /// <summary>
    /// How a view is drawn.
    /// </summary>
    public enum ERenderMode {
        RM_WIREFRAME,
        RM_SHADED
    }
}
