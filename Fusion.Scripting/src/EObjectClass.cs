namespace Fusion.Scripting {
    /// <summary>
    /// The class of a room object, given when a non-standard item is added.
    /// </summary>
    public enum EObjectClass {
        eOT_Cabinet,
        ECLASS_INFO
    }
}
