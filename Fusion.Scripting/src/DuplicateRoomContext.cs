/*
 * Which operation led to a room duplication: save-as or duplicate.
 */
namespace Fusion.Scripting {
    public enum DuplicateRoomContext {
        SaveAs,
        Duplicate
    }
}
