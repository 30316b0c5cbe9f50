/*
 * Extends PPSystemBase, which receives the native CffPPSystem pointer, with one PPSystemEvent
 * wrapper per system event type and a few convenience members. The constructor creates each
 * wrapper with this object and its essSystemEventType, so script code subscribes with system.Save
 * += handler through the wrapper's operators. The CatLib and Categories properties build new
 * wrapper objects from native pointers on every access, and the overloads fill in default
 * arguments for their full forms. Disposal splits like Font: Cleanup and then base.Dispose(true),
 * or on finalization Cleanup, SuppressFinalize and base.Dispose(false).
 */
namespace Fusion.Scripting {
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public partial class PPSystem : PPSystemBase {
        /// <summary>
        /// These are public fields, not events: assigning a new object to one replaces the wrapper
        /// built by the constructor, while += and -= keep the same instance.
        /// </summary>
        public PPSystemEvent<OpenCreateEventHandler> OpenCreate;
        public PPSystemEvent<RoomEventHandler> Save;
        public PPSystemEvent<QuitQueryEventHandler> QuitQuery;
        public PPSystemEvent<PPSystemEventHandler> RoomOpening;
        public PPSystemEvent<RoomEventHandler> RoomOpened;
        public PPSystemEvent<RoomEventHandler> RoomOpenFailed;
        public PPSystemEvent<RoomEventHandler> RoomClose;
        public PPSystemEvent<PPSystemEventHandler> RoomClosed;
        public PPSystemEvent<RoomEventHandler> RoomChanged;
        public PPSystemEvent<PPSystemEventHandler> FusionOpen;
        public PPSystemEvent<PPSystemEventHandler> FusionOpened;
        public PPSystemEvent<PPSystemEventHandler> FusionClose;
        public PPSystemEvent<RoomEventHandler> SelectionChanged;
        public PPSystemEvent<DuplicateRoomEventHandler> DuplicateRoom;
        public PPSystemEvent<PPSystemEventHandler> TaskMessage;
        public PPSystemEvent<InitDialogEventHandler> InitDialog;
        public PPSystemEvent<ShowWindowEventHandler> ShowWindow;
        public PPSystemEvent<ReportPrintEventHandler> ReportPrinting;
        public PPSystemEvent<ReportPrintEventHandler> ReportPrinted;

        internal unsafe PPSystem(ISubscribable subscriber, CffPPSystem* scriptObj) : base(subscriber, scriptObj) {
            // constructed becomes true only after all nineteen wrappers exist. The finally uses
            // it to tell a failed construction from a successful one.
            bool constructed = false;
            try {
                // Creation follows the field order; if any of these constructors throws, the later
                // fields stay null and the finally below disposes the base.
                OpenCreate = new PPSystemEvent<OpenCreateEventHandler>(this, essSystemEventType.OpenCreate);
                Save = new PPSystemEvent<RoomEventHandler>(this, essSystemEventType.Save);
                QuitQuery = new PPSystemEvent<QuitQueryEventHandler>(this, essSystemEventType.QuitQuery);
                RoomOpening = new PPSystemEvent<PPSystemEventHandler>(this, essSystemEventType.RoomOpening);
                RoomOpened = new PPSystemEvent<RoomEventHandler>(this, essSystemEventType.RoomOpened);
                RoomOpenFailed = new PPSystemEvent<RoomEventHandler>(this, essSystemEventType.RoomOpenFailed);
                RoomClose = new PPSystemEvent<RoomEventHandler>(this, essSystemEventType.RoomClose);
                RoomClosed = new PPSystemEvent<PPSystemEventHandler>(this, essSystemEventType.RoomClosed);
                RoomChanged = new PPSystemEvent<RoomEventHandler>(this, essSystemEventType.RoomChanged);
                FusionOpen = new PPSystemEvent<PPSystemEventHandler>(this, essSystemEventType.FusionOpen);
                FusionOpened = new PPSystemEvent<PPSystemEventHandler>(this, essSystemEventType.FusionOpened);
                FusionClose = new PPSystemEvent<PPSystemEventHandler>(this, essSystemEventType.FusionClose);
                SelectionChanged = new PPSystemEvent<RoomEventHandler>(this, essSystemEventType.SelectionChanged);
                DuplicateRoom = new PPSystemEvent<DuplicateRoomEventHandler>(this, essSystemEventType.DuplicateRoom);
                TaskMessage = new PPSystemEvent<PPSystemEventHandler>(this, essSystemEventType.TaskMessage);
                InitDialog = new PPSystemEvent<InitDialogEventHandler>(this, essSystemEventType.InitDialog);
                ShowWindow = new PPSystemEvent<ShowWindowEventHandler>(this, essSystemEventType.ShowWindow);
                ReportPrinting = new PPSystemEvent<ReportPrintEventHandler>(this, essSystemEventType.ReportPrinting);
                ReportPrinted = new PPSystemEvent<ReportPrintEventHandler>(this, essSystemEventType.ReportPrinted);
                constructed = true;
            }
            finally {
                // Only the base is disposed here, not through this class's Dispose override, so
                // Cleanup does not run; the original exception then continues to the caller.
                if (!constructed) {
                    base.Dispose(true);
                }
            }
        }

        [HandleProcessCorruptedStateExceptions()]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            // Explicit disposal: Cleanup runs first, then the base in a finally, so the base is
            // disposed even when Cleanup throws.
            if (disposing) {
                #region Dispose of all resources
        try {
                    ReleaseOnDispose();
                }
                finally {
                    base.Dispose(true);
                }
                #endregion
            }
            else {
                #region Finalize all resources
        // Finalizer path: SuppressFinalize inside ReleaseOnFinalize comes after Cleanup, and
        // base.Dispose(false) still runs if either of them throws.
        try {
                    ReleaseOnFinalize();
                }
                finally {
                    base.Dispose(false);
                }
                #endregion
            }
        }

        private void ReleaseOnDispose() {
            Cleanup();
        }

        private void ReleaseOnFinalize() {
            Cleanup();
            System.GC.SuppressFinalize(this);
        }

        // Overloads
        public IntPtr CreatePalette(string name) {
            // Passes -1 as the second argument of the two-parameter CreatePalette.
            return CreatePalette(name, -1);
        }

        public UserDialog CreateUserDialog() {
            // Passes string.Empty as the argument of the one-parameter form.
            return CreateUserDialog(string.Empty);
        }

        public void RunInvisible([MarshalAs(UnmanagedType.U1)] bool value) {
            // The flag goes straight to Module1.wuSetRunInvisible, and nothing is stored on this
            // object.
            Module1.wuSetRunInvisible(value);
            System.GC.KeepAlive(this);
        }

        public unsafe CatLib CatLib {
            get {
                // A new CatLib wrapper is made on every get, so two reads give separate objects
                // over the pointer from cgGetCatLib, and disposing one runs ReleaseLibrary for
                // that wrapper.
                CatLib library = new CatLib(Module1.cgGetCatLib());
                System.GC.KeepAlive(this);
                return library;
            }
            set {
                // value must be non-null, because GetLibrary is called on it; its pointer is
                // passed to cgCopyCatLib.
                Module1.cgCopyCatLib(value.GetLibrary());
                System.GC.KeepAlive(this);
            }
        }

        public unsafe CategoryCollection Categories {
            get {
                // Builds a new collection on each access, over the pointer from GetScriptObj.
                return new CategoryCollection(GetScriptObj());
            }
        }
    }
}
