/*
 * Presents the backstage custom buttons of a native system as a collection, fetching each button
 * on demand through CustomButton.FromBackstage with the stored pointer and a position. The indexer
 * turns a null result into ArgumentOutOfRangeException, while the enumerator's Current returns
 * whatever FromBackstage gives, null included. Add passes Count as the insert position.
 */
namespace Fusion.Scripting {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    public partial class CustomBackstageButtonCollection : IEnumerable<CustomButton> {

        unsafe CffPPSystem* fSystem;

        public partial class CustomBackstageButtonEnumerator : IEnumerator<CustomButton>, IDisposable {
            
            unsafe CffPPSystem* fSystem;
            int fPos;
            ulong fItems;

            private void ReleaseResources() {
            }

            #region IEnumerator<CustomButton> Members

            public virtual unsafe CustomButton Current {
                get {
                    // Fetches again on every read; nothing is cached between MoveNext and Current.
                    CustomButton button = CustomButton.FromBackstage(this.fSystem, this.fPos);
                    GC.KeepAlive(this);
                    return button;
                }
            }

            #endregion

            #region IEnumerator Members

            unsafe object IEnumerator.Current {
                get {
                    CustomButton button = CustomButton.FromBackstage(this.fSystem, this.fPos);
                    System.GC.KeepAlive(this);
                    return button;
                }
            }

            public virtual bool MoveNext() {
                // Advance, then test: starting from -1 with fItems 2, the calls return true, true
                // and false, so Current is read at positions 0 and 1.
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

            #endregion

            /// <summary>
            /// Only the explicit path calls ReleaseResources. Dispose(false) does nothing.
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

            public void Dispose() {
                this.Dispose(true);
                GC.SuppressFinalize(this);
                System.GC.KeepAlive(this);
            }
        }

        #region IEnumerable<CustomButton> Members

        public virtual unsafe IEnumerator<CustomButton> GetEnumerator() {
            // Each call hands out a separate enumerator holding the system pointer, so
            // enumerations running at the same time keep their own positions.
            return new CustomBackstageButtonCollection.CustomBackstageButtonEnumerator(this.fSystem);
        }

        #endregion

        #region IEnumerable Members

        public virtual IEnumerator GetEnumeratorAsObject() {
            return this.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return this.GetEnumeratorAsObject();
        }

        #endregion

        public void Add(CustomButton button) {
            // The new button goes in at the position equal to Count.
            Insert(Count, button);
        }

        public unsafe CustomButton this[int index] {
            get {
                // A null from FromBackstage is treated as an out-of-range index; the index is
                // never compared with a count here.
                CustomButton button = CustomButton.FromBackstage(fSystem, index);

                if (null == button) {
                    throw new ArgumentOutOfRangeException("Invalid index : " + index);
                }

                // Keeps this collection reachable until the lookup above has finished with
                // fSystem.
                GC.KeepAlive(this);

                return button;
            }
        }

        internal unsafe CustomBackstageButtonCollection(CffPPSystem* ppSystem) {
            fSystem = ppSystem;
        }
    }
}
