/*
 * Code-behind that only loads the view's XAML-defined content.
 */
using ZALRIRO.Common.Utils;
namespace Common.UI
{
    public partial class DateRangeView
    {
        public DateRangeView()
        {
            InitializeComponent();
        }
    }
}
