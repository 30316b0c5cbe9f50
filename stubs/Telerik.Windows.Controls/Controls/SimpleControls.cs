// Stand-in for Telerik UI for WPF's plain controls (buttons, menus, tabs, lists, busy indicator...), which no registry here serves.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>A button.</summary>
    public class RadButton : Button
    {
    }

    /// <summary>A menu item.</summary>
    public class RadMenuItem : MenuItem
    {
    }

    /// <summary>A separator line among menu items.</summary>
    public class RadMenuSeparatorItem : RadMenuItem
    {
        public RadMenuSeparatorItem()
        {
            IsEnabled = false;
            Focusable = false;
            Header = new Separator();
        }
    }

    /// <summary>A tab.</summary>
    public class RadTabItem : TabItem
    {
    }

    /// <summary>A tab control.</summary>
    public class RadTabControl : TabControl
    {
    }

    /// <summary>A combo box.</summary>
    public class RadComboBox : ComboBox
    {
    }

    /// <summary>A list box.</summary>
    public class RadListBox : ListBox
    {
    }

    /// <summary>A tree view.</summary>
    public class RadTreeView : TreeView
    {
    }

    /// <summary>A progress bar.</summary>
    public class RadProgressBar : ProgressBar
    {
    }

    /// <summary>Shows its content, disabled and marked busy while IsBusy is set.</summary>
    public class RadBusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register(nameof(IsBusy), typeof(bool), typeof(RadBusyIndicator), new PropertyMetadata(false, OnIsBusyChanged));

        public static readonly DependencyProperty BusyContentProperty =
            DependencyProperty.Register(nameof(BusyContent), typeof(object), typeof(RadBusyIndicator), new PropertyMetadata(null));

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public object BusyContent
        {
            get => GetValue(BusyContentProperty);
            set => SetValue(BusyContentProperty, value);
        }

        private static void OnIsBusyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (RadBusyIndicator)d;
            indicator.IsHitTestVisible = !(bool)e.NewValue;
            indicator.Cursor = (bool)e.NewValue ? System.Windows.Input.Cursors.Wait : null;
        }
    }

    /// <summary>A text box that suggests items; SearchText is the text typed.</summary>
    public class RadAutoCompleteBox : ComboBox
    {
        public static readonly DependencyProperty SearchTextProperty =
            DependencyProperty.Register(nameof(SearchText), typeof(string), typeof(RadAutoCompleteBox), new PropertyMetadata(null));

        public RadAutoCompleteBox()
        {
            IsEditable = true;
            IsTextSearchEnabled = true;
        }

        public string SearchText
        {
            get => (string)GetValue(SearchTextProperty);
            set => SetValue(SearchTextProperty, value);
        }

        protected override void OnPreviewTextInput(System.Windows.Input.TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);
            SearchText = Text;
        }

        protected override void OnKeyUp(System.Windows.Input.KeyEventArgs e)
        {
            base.OnKeyUp(e);
            SearchText = Text;
        }
    }
}
