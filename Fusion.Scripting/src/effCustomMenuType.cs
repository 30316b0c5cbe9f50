namespace Fusion.Scripting {
    /// <summary>
    /// Which of the program's menus a custom menu entry goes into.
    /// </summary>
    public enum effCustomMenuType {
        Context,
        Tools,
        Backstage
    }
}
