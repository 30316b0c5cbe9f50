/*
 * Turns the editors in the filter header of a filtering data grid into filter text on a named text
 * box. The date template's two date pickers write a "from" and a "to" label and combine them into
 * a "!date:" range. The check box template joins its list selections with "|", and text typed into
 * the box is copied back into that list's selection. The static _doNotUpdateTextBox flag is shared
 * by every instance; it is set while the text-to-selection sync runs so that the selection handler
 * does not write back into the box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Common.UI.Helpers;

namespace Common.UI.Controls
{
    /// <summary>
    /// Interaction logic for FilteringDataGridDictionary.xaml
    /// </summary>
    public partial class FilteringDataGridDictionary
    {
        internal const string DateFilterDateFormat = "d.M.yy";

        /// <summary>
        /// http://stackoverflow.com/questions/15834204/how-to-clear-specific-date-in-wpf-datepicker
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilteringDataGrid_DateFilter_BorderLoaded(object sender, RoutedEventArgs e)
        {
            // Wires the template parts of one date filter when its border loads; the named parts
            // must all exist, since a missing picker or button is dereferenced without a check.
            Border panel = sender as Border;
            DatePicker datePickerFrom = UIHelper.FindChild<DatePicker>(panel, "PART_DatePickerFrom");
            DatePicker datePickerTo   = UIHelper.FindChild<DatePicker>(panel, "PART_DatePickerTo");

            /* Set click event for Clear button */
            Button button = UIHelper.FindChild<Button>(panel, "PART_ButtonClear");
            // Clearing both pickers raises their SelectedDateChanged handlers, which empty the
            // labels and therefore the filter text.
            button.Click += (o, args) =>
                            {
                                datePickerFrom.SelectedDate = null;
                                datePickerTo.SelectedDate = null;
                            };

            datePickerFrom.SelectedDateChanged += DatePickerFromOnSelectedDateChanged;
            datePickerTo.SelectedDateChanged += DatePickerToOnSelectedDateChanged;
        }

        /// <summary>
        /// Shared by all instances and all filter templates; while true, the change handlers below
        /// leave the filter text box alone.
        /// </summary>
        private static bool _doNotUpdateTextBox = false;

        private void DatePickerFromOnSelectedDateChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
        {
            if (_doNotUpdateTextBox) return;

            DatePicker datePicker = sender as DatePicker;
            if(datePicker==null) return;

            // The text box and both labels are looked up by name in the picker's parent panel, so
            // they must share the picker's name scope.
            Panel panel = datePicker.Parent as Panel;
            if (panel == null) return;

            TextBox textBox = panel.FindName("PART_TextBox") as TextBox;
            if (textBox == null) return;

            // The date is formatted day.month.two-digit-year with no padding; a cleared picker
            // gives an empty string.
            string strValue = datePicker.SelectedDate.HasValue? datePicker.SelectedDate.Value.ToString(DateFilterDateFormat) : "";

            TextBlock textBlockTo = panel.FindName("PART_TextBlockTo") as TextBlock;
            TextBlock textBlockFrom = panel.FindName("PART_TextBlockFrom") as TextBlock;
            if (textBlockFrom == null || textBlockTo == null) return;

            // The stored label keeps a trailing dash, so this early exit only fires when the label
            // and the new value are both empty.
            if (textBlockFrom.Text == strValue) return;

            // The "from" label keeps a trailing dash, such as "X-", so that it reads as the start
            // of a range.
            textBlockFrom.Text = strValue + (strValue.Length > 0 ? "-" : String.Empty);
            UpdateDateFilterText(textBlockFrom, textBlockTo, textBox);            
        }

        private void DatePickerToOnSelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if(_doNotUpdateTextBox) return;

            DatePicker datePicker = sender as DatePicker;
            if (datePicker == null) return;

            Panel panel = datePicker.Parent as Panel;
            if(panel == null) return;

            TextBox textBox = panel.FindName("PART_TextBox") as TextBox;
            if (textBox == null) return;

            string strValue = datePicker.SelectedDate.HasValue ? datePicker.SelectedDate.Value.ToString(DateFilterDateFormat) : "";

            TextBlock textBlockTo = panel.FindName("PART_TextBlockTo") as TextBlock;
            TextBlock textBlockFrom = panel.FindName("PART_TextBlockFrom") as TextBlock;
            if (textBlockFrom == null || textBlockTo == null) return;

            // The stored label carries a leading dash, so this early exit only fires when both are
            // empty.
            if (textBlockTo.Text == strValue) return;

            // The "to" label gets a leading dash, such as "-Y", mirroring the "from" label.
            textBlockTo.Text = (strValue.Length > 0 ? "-" : String.Empty) + strValue;
            UpdateDateFilterText(textBlockFrom, textBlockTo, textBox);
        }

        private static  void UpdateDateFilterText(TextBlock textBlockFrom, TextBlock textBlockTo, TextBox textBox)
        {
            // Strips the display dashes and rejoins the two parts with one dash: "X-" and "" give
            // "X-", "" and "-Y" give "-Y", and "X-" and "-Y" give "X-Y".
            string result = textBlockFrom.Text.Trim('-') + "-" + textBlockTo.Text.Trim('-');
            // With neither date set the join gives just "-", which means no filter.
            if (result == "-") result = String.Empty;

            if (textBox.Text == result) return;
            // A non-empty range is prefixed with "!date:", as in "!date:X-Y"; an empty one clears
            // the box.
            textBox.Text = result.Length > 0 ? "!date:" + result : String.Empty;
        }

        #region checkbox filter
        /// <summary>
        /// Subscribes to selection changes each time the list box loads.
        /// </summary>
        private void FilteringDataGrid_CheckboxFilter_ListBoxLoaded(object sender, RoutedEventArgs e)
        {
            ListBox panel = sender as ListBox;
            if (panel == null) return;

            panel.SelectionChanged += FilteringDataGrid_CheckboxFilter_ListBoxSelectionChanged;
        }

        private void FilteringDataGrid_CheckboxFilter_ListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignored while CheckboxTemplate_PART_TextBox_OnTextChanged is copying text into the
            // selection, so the two handlers don't feed each other.
            if(_doNotUpdateTextBox) return;
            ListBox panel = sender as ListBox;
            if(panel==null) return;

            Panel parent = panel.Parent as Panel;
            if(parent == null) return;

            TextBox textBox = parent.FindName("PART_TextBox") as TextBox;
            if (textBox == null) return;

            /* Combine a sort the checkbox tags */
            string filter = string.Join("|", panel.SelectedItems.Cast<object>().Select(o => o.ToString()).OrderBy(o => o));
            if (textBox.Text == filter) return;    
            
            textBox.Text = filter;
        }
        #endregion

        private void FilteringDataGrid_ClearFilter_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement button = sender as FrameworkElement;
            if(button == null) return;

            // The clear button sits inside a TextBox template, so its templated parent is the box
            // to empty.
            var textBox = button.TemplatedParent as TextBox;
            if(textBox == null) return;

            textBox.Text = String.Empty;
        }

        private void CheckboxTemplate_PART_TextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if(textBox==null) return;

            // If no parent panel is found, _panel is null and the NullReferenceException caught
            // here ends the handler.
            Panel _panel = UIHelper.TryFindParent<Panel>(textBox);
            ListBox listBox = null;
            try
            {
                listBox = _panel.FindName("PART_ListBox") as ListBox;
            }
            catch (NullReferenceException)
            {
                return;
            }
            
            if (listBox == null) return;

            _doNotUpdateTextBox = true;
            // Empty segments are dropped, so "A||B" and "A|B|" both give A and B.
            string[] newFilterValues = textBox.Text.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> currentSelectedValues = listBox.SelectedItems.Cast<object>().Select(o => o.ToString()).ToList();

            // Compares the two lists as sets, so order alone does not trigger a rebuild.
            if (newFilterValues.Except(currentSelectedValues).Any() || currentSelectedValues.Except(newFilterValues).Any())
            {
                listBox.SelectedItems.Clear();
                foreach (string strValue in newFilterValues)
                {
                    // Each value is matched against the item's string form; values with no
                    // matching item are skipped and remain unselected.
                    object item = listBox.Items.Cast<object>().FirstOrDefault(o => o.ToString() == strValue);
                    if (item != null)
                        listBox.SelectedItems.Add(item);
                }
            }
            // Reset only at the end of the normal path; the early returns above happen before the
            // flag is set.
            _doNotUpdateTextBox = false;
        }
    }
}
