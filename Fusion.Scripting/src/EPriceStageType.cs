namespace Fusion.Scripting {
    /// <summary>
    /// The stage a unit price applies to (see Unit.GetPriceTables).
    /// </summary>
    public enum EPriceStageType {
        PST_Cost,
        PST_Trade,
        PST_Retail
    }
}
