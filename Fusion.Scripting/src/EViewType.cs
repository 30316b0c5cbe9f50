namespace Fusion.Scripting {
    /// <summary>
    /// The kind of a named view.
    /// </summary>
    public enum EViewType {
        VT_PLAN,
        VT_ELEVATION,
        VT_PERSPECTIVE
    }
}
