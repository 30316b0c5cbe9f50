using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for UnitCatalogueView.xaml
    /// </summary>
    public partial class UnitCatalogueView : UserControl
    {
        /// <summary>
        /// Loads the XAML layout; this view has no code-behind logic.
        /// </summary>
        public UnitCatalogueView()
        {
            InitializeComponent();
        }
    }
}
