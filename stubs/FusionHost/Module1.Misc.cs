// A stand-in for the Fusion host's price-table and unit-parameter functions.
using System;
using System.Collections.Generic;
using FusionHost;

public static unsafe partial class Module1
{
    public static ulong CCGPriceTableListGetCount(CcgSSPriceTableList* list)
    {
        return (ulong)NativeHeap.Get<List<HostPriceTable>>(list).Count;
    }

    public static CcgSSPriceTable* CCGPriceTableListGetPriceTableAt(CcgSSPriceTableList* list, ulong index)
    {
        return NativeHeap.Ptr<CcgSSPriceTable>(NativeHeap.Get<List<HostPriceTable>>(list)[checked((int)index)]);
    }

    /// <summary>Constructs an empty unit parameter in a block from utBaseAllocPtr.</summary>
    public static CcgUnitParameter* eck(CcgUnitParameter* block)
    {
        var model = new HostUnitParameter();
        NativeHeap.Adopt(block, model);
        return block;
    }
}
