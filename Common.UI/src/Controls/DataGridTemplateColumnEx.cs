using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Common.UI.Controls
{
    /// <summary>
    /// A template column that tells when its visibility changes (e.g. the user hid it).
    /// </summary>
    public class DataGridTemplateColumnEx : DataGridTemplateColumn
    {
        public event EventHandler<VisibilityChangedEventArgs> VisibilityChanged;

        public DataGridTemplateColumnEx()
        {
            DependencyPropertyDescriptor.FromProperty(VisibilityProperty, typeof(DataGridColumn))
                .AddValueChanged(this, (s, e) => VisibilityChanged?.Invoke(this, new VisibilityChangedEventArgs(Visibility)));
        }
    }
}
