namespace BriveMex.DataModel.Migrations
{
    /// <summary>
    /// The columns of the TagDesign join table, and its key. It stands where a migration would use an
    /// anonymous type: EF names each column after its property.
    /// </summary>
    internal sealed class TagDesignKey<TTag, TDesign>
    {
        public TagDesignKey(TTag tag_Id, TDesign design_Id)
        {
            Tag_Id = tag_Id;
            Design_Id = design_Id;
        }

        public TTag Tag_Id { get; }

        public TDesign Design_Id { get; }
    }
}
