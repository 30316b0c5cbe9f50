namespace Common.Utils.Pricing
{
    /// <summary>
    /// A price grid cell, whatever its value type.
    /// </summary>
    public interface IPriceCellValue
    {
        bool IsReadOnly { get; }

        double FontSize { get; set; }

        void TriggerNotifyValueChanged();

        void TriggerNotifyIsReadOnlyChanged();
    }
}
