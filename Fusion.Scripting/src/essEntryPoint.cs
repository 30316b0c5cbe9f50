namespace Fusion.Scripting {
    /// <summary>
    /// The kinds of script entry point, each found by its attribute (see ScriptManager).
    /// </summary>
    public enum essEntryPoint {
        esrMain,
        esrReportSection,
        esrExtra,
        esrInfobar,
        esrCreateRoom,
        esrCloseRoom,
        esrDuplicateRoom,
        esrTableGenerate,
        esrReportSectionBackgroundSafe,
        esrConnectToDatabase,
        esrPPData,
        esrMainWithArgs
    }
}
