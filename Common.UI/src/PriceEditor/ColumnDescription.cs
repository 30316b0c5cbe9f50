/*
 * Describes one column of the price editor grid: its header, bound property path, alignment,
 * format, checkbox display and whether the user may hide it. Setting IsHidden stores the flag and
 * then raises ColumnHidden for true or ColumnShown for false, so listeners hear about every
 * assignment, including one that repeats the current value.
 */
using System;
using System.Windows;
using Common.Utils.Pricing;

namespace Common.UI.PriceEditor
{
    public class ColumnDescription : IColumnDescription
    {
        public string Tag = string.Empty;

        private bool _isHidden;

        /// <summary>
        /// Defaults to right alignment, a hidable column and empty header and path, while Level and
        /// StringFormat stay null.
        /// </summary>
        public ColumnDescription()
        {
            Header = string.Empty;
            PropertyPath = string.Empty;
            Alignment = TextAlignment.Right;
            Hidable = true;
        }

        public ColumnDescription(string header, string propertyPath, bool hidable = true)
        {
            Header = header;
            PropertyPath = propertyPath;
            Alignment = TextAlignment.Right;
            Hidable = hidable;
        }

        public string Header { get; set; }

        public string PropertyPath { get; set; }

        public string Level { get; set; }

        public TextAlignment Alignment { get; set; }

        public string StringFormat { get; set; }

        public bool ShowAsCheckbox { get; set; }

        public bool Hidable { get; set; }

        public event EventHandler ColumnHidden;

        public event EventHandler ColumnShown;

        public bool IsHidden
        {
            get
            {
                return _isHidden;
            }

            set
            {
                // The field is stored before raising the event, so handlers that read IsHidden see
                // the new value.
                _isHidden = value;
                if (value)
                {
                    RaiseColumnHidden();
                    return;
                }

                RaiseColumnShown();
            }
        }

        private void RaiseColumnHidden()
        {
            ColumnHidden?.Invoke(this, EventArgs.Empty);
        }

        private void RaiseColumnShown()
        {
            ColumnShown?.Invoke(this, EventArgs.Empty);
        }
    }
}
