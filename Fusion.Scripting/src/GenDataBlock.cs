namespace Fusion.Scripting {
    using System;
    using System.Collections.Generic;

    public unsafe partial class GenDataBlock {
        internal GenDataBlock(ISubscribable subscriber, CssGenDataBlock* scriptObj) : base(subscriber, (CssObject*)scriptObj) {
            fScriptObj = scriptObj;
        }

        public int CountGeneralNumValues() {
            int count = Module1.cgGenDataCount(fScriptObj);
            GC.KeepAlive(this);
            return count;
        }

        /// <summary>
        /// The nth (1-based) general number: its type id and value.
        /// </summary>
        public void GetNthGeneralNumValue(int nth, ref int valueType, ref int value) {
            int t = 0, v = 0;
            Module1.cgGenDataGetNth(fScriptObj, nth, &t, &v);
            valueType = t;
            value = v;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The value of the general number of a type id, 0 when there is none.
        /// </summary>
        public int GetGeneralNumValue(int valueType) {
            int value = Module1.cgGenDataGetValue(fScriptObj, valueType);
            GC.KeepAlive(this);
            return value;
        }
    }
}
