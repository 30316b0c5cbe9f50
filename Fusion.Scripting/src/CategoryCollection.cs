/*
 * Exposes the categories of a native system as Category objects without holding a list: the
 * indexer and both Current properties create a new Category from the stored pointer and an index
 * on every access. Enumeration goes from GetEnumerator to a CategoryEnumerator that carries the
 * same pointer, and MoveNext steps fPos forward against the count in fItems. Because objects are
 * rebuilt on each read, two reads of the same position return distinct instances with equal Index.
 */
namespace Fusion.Scripting {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    public partial class CategoryCollection : IEnumerable<Category> {

        private unsafe CffPPSystem* fSystem;

        public partial class CategoryEnumerator : IEnumerator<Category>, IDisposable {
            
            private unsafe CffPPSystem* fSystem;
            private int fPos;
            private ulong fItems;

            private void ReleaseResources() {
            }

            #region IEnumerator<Category> Members

            public virtual unsafe Category Current {
                get {
                    return new Category(fSystem, fPos);
                }
            }

            #endregion

            #region IEnumerator Members

            unsafe object IEnumerator.Current {
                get {
                    return new Category(this.fSystem, this.fPos);
                }
            }

            public virtual bool MoveNext() {
                // Advances first and tests afterwards: with fItems 3 and fPos at -1, successive
                // calls return true for 0, 1 and 2 and false once fPos reaches 3.
                int num = (this.fPos + 1);
                this.fPos = num;
                return (num < ((int)(this.fItems)));
            }

            /// <summary>
            /// Puts the position back before the first item.
            /// </summary>
            public virtual void Reset() {
                this.fPos = -1;
            }

            #endregion

            /// <summary>
            /// Only the explicit path calls ReleaseResources. There is no finalization work.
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

        #region IEnumerable<Category> Members

        public virtual unsafe IEnumerator<Category> GetEnumerator() {
            return new CategoryCollection.CategoryEnumerator(this.fSystem);
        }

        #endregion

        #region IEnumerable Members

        public virtual IEnumerator GetEnumeratorAsObject() {
            // The non-generic IEnumerable route comes through here to the virtual GetEnumerator,
            // so overriding that one method changes both enumeration routes.
            return this.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return this.GetEnumeratorAsObject();
        }

        #endregion

        public unsafe Category this[int index] {
            get {
                // There is no range check here, so any index yields a Category, unlike the button
                // collections, which throw when no button is found.
                return new Category(this.fSystem, index);
            }
        }

        internal unsafe CategoryCollection(CffPPSystem* ppSystem) {
            fSystem = ppSystem;
        }
    }
}
