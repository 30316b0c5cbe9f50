using System.Windows.Input;

namespace Common.Utils.Pricing
{
    /// <summary>
    /// A price grid cell holding a T; the grid binds to Value.
    /// </summary>
    public interface IPriceCellValue<T> : IPriceCellValue
    {
        T Value { get; set; }

        ICommand ResetToDefaultCommand { get; }

        bool ShowResetToDefaultButton { get; }
    }
}
