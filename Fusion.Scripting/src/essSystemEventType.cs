/*
 * Kinds of system event, numbered 0 to 18 in declaration order, so inserting a member shifts the
 * values of all those after it.
 */
namespace Fusion.Scripting {
    public enum essSystemEventType {
        OpenCreate,
        Save,
        QuitQuery,
        RoomOpening,
        RoomOpened,
        RoomOpenFailed,
        RoomClose,
        RoomClosed,
        RoomChanged,
        FusionOpen,
        FusionOpened,
        FusionClose,
        SelectionChanged,
        DuplicateRoom,
        TaskMessage,
        InitDialog,
        ShowWindow,
        ReportPrinting,
        ReportPrinted
    }
}
