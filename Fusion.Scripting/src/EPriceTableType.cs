namespace Fusion.Scripting {
    /// <summary>
    /// How a price table is keyed (see Unit.GetPriceTables).
    /// </summary>
    public enum EPriceTableType {
        PTT_Single,
        PTT_DLT,
        PTT_Size
    }
}
