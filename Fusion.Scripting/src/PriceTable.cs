namespace Fusion.Scripting {
    using System;

    /// <summary>
    /// One price table of a catalogue's price table list.
    /// </summary>
    public unsafe class PriceTable {
        private PriceTableList fContainer;
        private CcgSSPriceTable* fScriptObj;

        internal PriceTable(PriceTableList container, CcgSSPriceTable* scriptObj) {
            fContainer = container;
            fScriptObj = scriptObj;
        }

        internal CcgSSPriceTable* GetScriptObj() {
            return fScriptObj;
        }
    }
}
