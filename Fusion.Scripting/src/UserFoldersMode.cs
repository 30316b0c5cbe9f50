namespace Fusion.Scripting {
    /// <summary>
    /// Where the user's settings live; cast straight from the host's int.
    /// </summary>
    public enum UserFoldersMode {
        LegacyFolders,
        UserFolders
    }
}
