/*
 * Code-behind for a WPF user control; its constructor loads the XAML markup and no other code runs
 * here.
 */
using System.Windows.Controls;

namespace BriveMex.MainUI.Views
{
    /// <summary>
    /// Interaction logic for ScriptVariableManagerView.xaml
    /// </summary>
    public partial class ScriptVariableManagerView : UserControl
    {
        public ScriptVariableManagerView()
        {
            InitializeComponent();
        }
    }
}
