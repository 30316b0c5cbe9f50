namespace BriveMex.DataModel.Models
{
    /// <summary>
    /// The stages an order moves through, in order; copying an order to the next stage adds one.
    /// The parts name one stage differently: Version, Lead and PreOffer are the first stage;
    /// Order, Contract, Active, Manage and PlannedSale are the last.
    /// </summary>
    public enum OrderStage
    {
        PreOffer = 0,
        Lead = PreOffer,
        Version = PreOffer,
        Offer = 1,
        Order = 2,
        Contract = Order,
        Active = Order,
        Manage = Order,
        PlannedSale = Order,
    }
}
