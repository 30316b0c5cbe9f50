/*
 * Enumerates a LegacyArray by 1-based index. MoveNext advances before it checks the count, and
 * Current reads through the array's indexer.
 */
namespace Fusion.Scripting {
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Walks a LegacyArray from index 1 to Count.
    /// </summary>
    public class LegacyArrayEnumerator<_type> : IEnumerator<_type> {
        private LegacyArray<_type> fArray;
        /// <summary>
        /// 0 means before the first item; valid positions run from 1 to CountArrayItems.
        /// </summary>
        private int fPos;

        public LegacyArrayEnumerator(LegacyArray<_type> array) {
            fArray = array;
            fPos = 0;
        }

        public _type Current {
            get {
                return fArray[fPos];
            }
        }

        object IEnumerator.Current {
            get {
                return Current;
            }
        }

        public bool MoveNext() {
            fPos = fPos + 1;
            // The count is re-read on every step. An empty array ends on the first call; three
            // items give true three times, then false.
            return fPos <= fArray.CountArrayItems();
        }

        public void Reset() {
            fPos = 0;
        }

        public void Dispose() {
        }
    }
}
