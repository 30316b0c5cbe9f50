/*
 * Describes a set of custom menus chosen by a native system pointer and an effCustomMenuType
 * value. Iteration hands both values to a CustomMenuEnumerator, which tracks its own position and
 * item count and releases nothing when disposed.
 */
namespace Fusion.Scripting {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    public partial class CustomMenuCollection : IEnumerable<CustomMenu> {
        unsafe CffPPSystem* fSystem;
        effCustomMenuType fMenuType;

        public partial class CustomMenuEnumerator : IEnumerator<CustomMenu>, IDisposable {
            
            unsafe CffPPSystem* fSystem;
            /// <summary>
            /// Copied from the collection, so each enumerator stays tied to the menu type it was
            /// created with.
            /// </summary>
            effCustomMenuType fMenuType;
            int fPos;
            ulong fItems;

            public virtual bool MoveNext() {
                // The increment comes before the bound check: with fItems 0 and fPos at -1, the
                // first call moves fPos to 0 and returns false at once.
                int num = (this.fPos + 1);
                this.fPos = num;
                return (num < ((int)(this.fItems)));
            }

            /// <summary>
            /// Sets the position back before the first item.
            /// </summary>
            public virtual void Reset() {
                this.fPos = -1;
            }

            /// <summary>
            /// Only the explicit path calls ReleaseResources. There is no finalizer work.
            /// </summary>
            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
                if (disposing) {
                    #region Dispose of all resources
        try {
                        this.ReleaseResources();
                    }
                    finally {
                    }
                    #endregion
                }
            }

            private void ReleaseResources() {
            }

            public void Dispose() {
                // ReleaseResources is empty, so disposing here only suppresses finalization.
                this.Dispose(true);
                GC.SuppressFinalize(this);
                System.GC.KeepAlive(this);
            }
        }

        #region IEnumerable<CustomMenu> Members

        public virtual unsafe IEnumerator<CustomMenu> GetEnumerator() {
            return new CustomMenuCollection.CustomMenuEnumerator(this.fSystem, this.fMenuType);
        }

        #endregion

        #region IEnumerable Members

        public virtual IEnumerator GetEnumeratorAsObject() {
            // The non-generic route leads into the virtual GetEnumerator, which leaves one
            // override point for both routes.
            return this.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return this.GetEnumeratorAsObject();
        }

        #endregion

        internal unsafe CustomMenuCollection(CffPPSystem* ppSystem, effCustomMenuType menuType) {
            fSystem = ppSystem;
            fMenuType = menuType;
        }
    }
}
