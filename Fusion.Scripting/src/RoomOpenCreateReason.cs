/*
 * Tells opening a room from creating one: Open is 0, Create is 1.
 */
namespace Fusion.Scripting {
    public enum RoomOpenCreateReason {
        Open,
        Create
    }
}
