/*
 * Lists the custom buttons of one panel, locating each button by category index, panel index and
 * position and fetching it through CustomButton.FromPanel. The collection and its enumerator both
 * keep the system pointer and the Panel, and they read fPanel.Category.Index and fPanel.Index on
 * each access instead of caching them. The indexer throws ArgumentOutOfRangeException when
 * FromPanel returns null, while Current passes the result through unchecked. Add passes Count to
 * Insert as the position.
 */
namespace Fusion.Scripting {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    public partial class CustomButtonCollection : IEnumerable<CustomButton> {

        unsafe CffPPSystem* fSystem;
        /// <summary>
        /// Source of both indexes for every lookup; they are read through fPanel.Category.Index and
        /// fPanel.Index, so the panel's category must be available.
        /// </summary>
        Panel fPanel;

        public partial class CustomButtonEnumerator : IEnumerator<CustomButton>, IDisposable {
            
            unsafe CffPPSystem* fSystem;
            Panel fPanel;
            int fPos;
            ulong fItems;

            private void ReleaseResources() {
            }

            #region IEnumerator<CustomButton> Members

            public virtual unsafe CustomButton Current {
                get {
                    // Both indexes are read fresh for each Current and passed with fPos to
                    // FromPanel in the order category, panel, position.
                    int category = fPanel.Category.Index;
                    int panel = fPanel.Index;
                    CustomButton button = CustomButton.FromPanel(fSystem, category, panel, fPos);
                    GC.KeepAlive(this);
                    return button;
                }
            }

            #endregion

            #region IEnumerator Members

            unsafe object IEnumerator.Current {
                get {
                    int category = this.fPanel.Category.Index;
                    int panel = this.fPanel.Index;
                    CustomButton button = CustomButton.FromPanel(this.fSystem, category, panel, this.fPos);
                    System.GC.KeepAlive(this);
                    return button;
                }
            }

            public virtual bool MoveNext() {
                // With fItems 4, positions 0 to 3 return true, and the fifth call, which reaches
                // 4, returns false.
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

            public void Dispose() {
                this.Dispose(true);
                GC.SuppressFinalize(this);
                System.GC.KeepAlive(this);
            }
        }

        #region IEnumerable<CustomButton> Members

        public virtual unsafe IEnumerator<CustomButton> GetEnumerator() {
            // The enumerator gets the same Panel object, not a copy of its indexes.
            return new CustomButtonCollection.CustomButtonEnumerator(this.fSystem, this.fPanel);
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
            // The position is Count, in the same form as CustomBackstageButtonCollection.Add.
            Insert(Count, button);
        }

        public unsafe CustomButton this[int index] {
            get {
                CustomButton button = null;
                int panel = fPanel.Index;
                int category = fPanel.Category.Index;

                // The argument order is category first, then panel, then the requested index, the
                // same order the enumerator uses.
                button = CustomButton.FromPanel(fSystem, category, panel, index);

                if (null == button) {
                    // A null from FromPanel is the only out-of-range test; the index itself is
                    // never compared with a count.
                    throw new ArgumentOutOfRangeException("Invalid index : " + index);
                }

                GC.KeepAlive(this);

                return button;
            }
        }

        internal unsafe CustomButtonCollection(CffPPSystem* ppSystem, Panel panel) {
            fSystem = ppSystem;
            fPanel = panel;
        }
    }
}
