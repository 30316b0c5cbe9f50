/*
 * Wraps a host price table list; the constructor builds the PriceTables view over this list, and
 * Count asks the host on each call.
 */
namespace Fusion.Scripting {
    using System;
    using System.Collections.Generic;

    public unsafe partial class PriceTableList {
        internal PriceTableList(ISubscribable subscriber, CcgSSPriceTableList* scriptObj) : base(subscriber, (CssObject*)scriptObj) {
            fScriptObj = scriptObj;
            fPriceTables = new PriceTables(this);
        }

        /// <summary>
        /// The number of tables in the list.
        /// </summary>
        public int Count() {
            // Nothing is cached, so the count follows tables added or removed in the host.
            int count = (int)Module1.CCGPriceTableListGetCount(fScriptObj);
            GC.KeepAlive(this);
            return count;
        }
    }
}
