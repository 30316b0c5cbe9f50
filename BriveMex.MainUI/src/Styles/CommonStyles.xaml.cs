/*
 * Code-behind for a shared resource dictionary whose double-click handler selects all text in the
 * TextBox.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BriveMex.MainUI.Styles
{
    public partial class CommonStyles : ResourceDictionary
    {
        public void TextBox_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            ((TextBox)sender).SelectAll();
        }
    }
}
