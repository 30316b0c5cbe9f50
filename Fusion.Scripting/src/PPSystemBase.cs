namespace Fusion.Scripting {
    using System;

    /// <summary>
    /// The members of the design program: rooms, the catalogue library, quitting.
    /// </summary>
    public unsafe partial class PPSystemBase : Base, ISubscribable, IDisposable {
        private CffPPSystem* fScriptObj;

        internal PPSystemBase(ISubscribable subscriber, CffPPSystem* scriptObj) : base(subscriber, (CssObject*)scriptObj) {
            fScriptObj = scriptObj;
        }

        internal new CffPPSystem* GetScriptObj() {
            return fScriptObj;
        }

        /// <summary>
        /// The room being edited, or null.
        /// </summary>
        public Room GetCurrentEditedRoom() {
            CfnRoom* room = Module1.ffGetEditedRoom(fScriptObj);
            GC.KeepAlive(this);
            return room == null ? null : new Room(this, room);
        }

        /// <summary>
        /// Opens a room file for editing; throws ScriptingException when it can't be opened.
        /// </summary>
        public Room OpenRoomForEditing(string fileName) {
            CfnRoom* room = Module1.ffOpenRoomForEditing(fScriptObj, fileName);
            GC.KeepAlive(this);
            if (room == null) {
                throw new ScriptingException("Unable to open room " + fileName);
            }
            return new Room(this, room);
        }

        /// <summary>
        /// Creates and saves a room file that uses the library's catalogues with these ids, in
        /// this order (the first is the main catalogue).
        /// </summary>
        public Room CreateNewRoomWithCatalogues(string fileName, System.Collections.Generic.List<int> catalogueIds) {
            Room room = new Room(this, Module1.ffCreateRoom(fScriptObj, fileName, catalogueIds));
            GC.KeepAlive(this);
            return room;
        }

        public void CloseRoom(Room room) {
            Module1.ffCloseRoom(fScriptObj, room.GetScriptObj());
            room.Dispose();
            GC.KeepAlive(this);
        }

        public void CloseEditedRoom() {
            CfnRoom* room = Module1.ffGetEditedRoom(fScriptObj);
            if (room != null) {
                Module1.ffCloseRoom(fScriptObj, room);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Closes every room and ends the program.
        /// </summary>
        public void QuitPP() {
            Module1.ffQuit(fScriptObj);
            GC.KeepAlive(this);
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<string> GetVATProfileNames() {
            var names = Module1.ffGetVATProfileNames(fScriptObj);
            GC.KeepAlive(this);
            return new System.Collections.ObjectModel.ReadOnlyCollection<string>(names);
        }
    }
}
